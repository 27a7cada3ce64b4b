// Stand-in for Xamarin.iOS MobileCoreServices: uniform type identifiers.
namespace MobileCoreServices;

public static class UTType
{
	public const string Data = "public.data";
	public const string Folder = "public.folder";
}
