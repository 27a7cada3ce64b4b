// The host's part for the Telbera Common iOS library: start Forms, render a few of its controls and use its services.
using System;
using System.Linq;
using CoreAnimation;
using Foundation;
using Telbera.Common.Controls;
using Telbera.Common.DependencyService;
using Telbera.Common.iOS.Code;
using UIKit;
using Xamarin.Forms;
using Xamarin.Forms.Platform.iOS;
using CheckBox = Telbera.Common.Controls.CheckBox;

Forms.Init();

// A check box the person touches.
var box = new CheckBox { Text = "Agree", SelectColor = Color.Green };
var boxView = (UIButton)Platform.CreateRenderer(box).NativeView;
boxView.SendActionForControlEvents(UIControlEvent.TouchUpInside);
Console.WriteLine($"CheckBox touched: checked={box.IsChecked}, title in SelectColor={boxView.TitleColor(UIControlState.Normal).Equals(box.SelectColor.ToUIColor())}");

// A label the person taps, then holds.
var label = new LongClickLabel { Text = "Plan 42" };
label.Tapped += (s, e) => Console.WriteLine("LongClickLabel tapped");
label.LongPressed += (s, e) => Console.WriteLine("LongClickLabel long-pressed");
var gestures = Platform.CreateRenderer(label).NativeView.GestureRecognizers;
gestures.OfType<UITapGestureRecognizer>().Single().PerformGesture();
gestures.OfType<UILongPressGestureRecognizer>().Single().PerformGesture();

// A button with a gradient: the layer is put in when UIKit draws it on the run loop.
var button = new ThemeButton { Text = "Go" };
FormsGradient.SetHasGradient(button, true);
FormsGradient.SetStartColor(button, Color.Red);
FormsGradient.SetEndColor(button, Color.Blue);
var buttonView = Platform.CreateRenderer(button).NativeView;
NSRunLoop.Main.RunUntil(NSDate.FromTimeIntervalSinceNow(0.1));
var gradient = buttonView.Layer.Sublayers?.OfType<CAGradientLayer>().FirstOrDefault();
Console.WriteLine($"ThemeButton gradient: {(gradient == null ? "none" : gradient.Colors.Length + " colours")}");

// Services, found as the app finds them.
Console.WriteLine($"OS version: {DependencyService.Get<ISettingsService>().OsVersion}");
Console.WriteLine($"System culture: {DependencyService.Get<ILocaleService>().SystemCulture.Name}");
var device = DependencyService.Get<IDeviceService>();
Reachability.HostName = "localhost";
Console.WriteLine($"Online (localhost): {device.IsOnline}");
device.MakeCall("0123456789");
