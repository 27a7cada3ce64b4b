// Stand-in for Xamarin.Essentials' iOS Preferences: settings kept in NSUserDefaults.StandardUserDefaults, as on iOS.
using Foundation;

namespace Xamarin.Essentials;

public static class Preferences
{
	static NSUserDefaults Defaults => NSUserDefaults.StandardUserDefaults;

	public static bool Contains(string key) => Defaults.ObjectForKey(key) != null;
	public static void Set(string key, bool value) => Defaults.SetBool(value, key);
	public static bool Get(string key, bool defaultValue) => Contains(key) ? Defaults.BoolForKey(key) : defaultValue;
	public static string Get(string key, string defaultValue) => Contains(key) ? Defaults.StringForKey(key) : defaultValue;

	public static void Set(string key, string value)
	{
		if (value == null)
		{
			Defaults.RemoveObject(key);
		}
		else
		{
			Defaults.SetString(value, key);
		}
	}
}
