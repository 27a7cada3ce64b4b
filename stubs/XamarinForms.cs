// Stand-in for Xamarin.Forms' iOS platform, Forms class: Init sets the platform services and registrations.
using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CoreGraphics;
using Foundation;
using UIKit;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.iOS;

namespace Xamarin.Forms;

public class ViewInitializedEventArgs : EventArgs
{
	public VisualElement View { get; internal set; }
	public UIView NativeView { get; internal set; }
}

public static class Forms
{
	static bool _initialized;

	public static event EventHandler<ViewInitializedEventArgs> ViewInitialized;

	public static void Init()
	{
		if (!_initialized)
		{
			_initialized = true;
			// The idiom is always Phone here; Xamarin.Forms reads the device idiom and sets Tablet
			// on an iPad.
			Device.SetIdiom(TargetIdiom.Phone);
			Device.PlatformServices = new IOSPlatformServices();
			DependencyService.Register<ISystemResourcesProvider, IOSResourcesProvider>();
			Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
		}
	}

	internal static void SendViewInitialized(VisualElement view, UIView nativeView) =>
		ViewInitialized?.Invoke(view, new ViewInitializedEventArgs { View = view, NativeView = nativeView });

	sealed class IOSPlatformServices : IPlatformServices
	{
		public bool IsInvokeRequired => !NSRunLoop.Main.IsMainThread;
		public string RuntimePlatform => Device.iOS;
		/// <summary>
		/// Always Light here; Xamarin.Forms follows the system appearance and can report Dark.
		/// </summary>
		public OSAppTheme RequestedTheme => OSAppTheme.Light;
		public void BeginInvokeOnMainThread(Action action) => NSRunLoop.Main.Post(action);
		public Ticker CreateTicker() => new RunLoopTicker();
		public Assembly[] GetAssemblies() => AppAssemblies.All();
		public string GetHash(string input) => GetMD5Hash(input);
		public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
		public Color GetNamedColor(string name) => Color.Default;
		/// <summary>
		/// This throws here, whereas Xamarin.Forms returns an isolated store for the app.
		/// </summary>
		public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
		public void OpenUriAction(Uri uri) => UIApplication.SharedApplication.OpenUrl(new NSUrl(uri.AbsoluteUri));
		public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) =>
			size == NamedSize.Default && typeof(Button).IsAssignableFrom(targetElementType) ? 15 : new[] { 17, 12, 14, 17, 22, 17, 23, 28, 20, 12 }[(int)size];
		public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new HttpClient().GetStreamAsync(uri, cancellationToken);

		public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
		{
			var frame = Platform.iOS.Platform.GetRenderer(view)?.NativeView.Frame ?? CGRect.Empty;
			return new SizeRequest(new Size(frame.Width, frame.Height));
		}

		public void StartTimer(TimeSpan interval, Func<bool> callback) => NSTimer.CreateRepeatingScheduledTimer(interval.TotalSeconds, t =>
		{
			if (!callback())
			{
				t.Invalidate();
			}
		});

		// An iOS app does not quit itself.
		public void QuitApplication()
		{
		}
	}

	sealed class RunLoopTicker : Ticker
	{
		NSTimer _timer;

		protected override void EnableTimer() => _timer = NSTimer.CreateRepeatingScheduledTimer(1 / 60.0, t => SendSignals());
		protected override void DisableTimer() => _timer?.Invalidate();
	}

	sealed class IOSResourcesProvider : ISystemResourcesProvider
	{
		public IResourceDictionary GetSystemResources()
		{
			var sizes = new[] { (Device.Styles.TitleStyleKey, 17), (Device.Styles.SubtitleStyleKey, 15), (Device.Styles.BodyStyleKey, 17),
				(Device.Styles.CaptionStyleKey, 12), (Device.Styles.ListItemTextStyleKey, 17), (Device.Styles.ListItemDetailTextStyleKey, 15) };
			var resources = new ResourceDictionary();
			foreach (var (key, size) in sizes)
			{
				resources[key] = new Style(typeof(Label)) { Setters = { new Setter { Property = Label.FontSizeProperty, Value = (double)size } } };
			}

			return resources;
		}
	}
}
