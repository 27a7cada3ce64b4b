// Stand-in for Xamarin.Forms' iOS platform: Platform.CreateRenderer, renderer bases, FormsApplicationDelegate.
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using CoreGraphics;
using Foundation;
using UIKit;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.iOS;

/// <summary>
/// Imitates the Xamarin.Forms iOS platform layer on top of UIKit types. Platform.CreateRenderer
/// creates the renderer registered for an element's type, or DefaultRenderer if none is registered.
/// It stores the renderer in a weak table for GetRenderer, binds it with SetElement and then raises
/// ViewInitialized. SetElement subscribes to property and focus events, calls OnElementChanged and
/// renders each visual logical child as a subview, recursively. ViewRenderer adds a native Control
/// and copies element state into it through Update. FormsApplicationDelegate needs LoadApplication
/// before FinishedLaunching; it then renders MainPage as the window's root and presents pushed
/// modals over the topmost controller.
/// </summary>
[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
public sealed class ExportRendererAttribute(Type handler, Type target) : HandlerAttribute(handler, target)
{
}

public interface IVisualElementRenderer : IRegisterable
{
	VisualElement Element { get; }
	UIView NativeView { get; }
	void SetElement(VisualElement element);
}

public class ElementChangedEventArgs<TElement>(TElement oldElement, TElement newElement) : EventArgs where TElement : Element
{
	public TElement OldElement { get; } = oldElement;
	public TElement NewElement { get; } = newElement;
}

public class VisualElementChangedEventArgs(VisualElement oldElement, VisualElement newElement) : ElementChangedEventArgs<VisualElement>(oldElement, newElement)
{
}

public static class ColorExtensions
{
	public static UIColor ToUIColor(this Color color) => new UIColor((nfloat)color.R, (nfloat)color.G, (nfloat)color.B, (nfloat)color.A);
	public static CGColor ToCGColor(this Color color) => color.ToUIColor().CGColor;
}

public static class Platform
{
	static readonly ConditionalWeakTable<VisualElement, IVisualElementRenderer> Renderers = new();

	// The renderer registered for the element's type gets the element; then ViewInitialized.
	public static IVisualElementRenderer CreateRenderer(VisualElement element)
	{
		var type = Registrar.Registered.GetHandlerType(element.GetType());
		var renderer = type != null ? (IVisualElementRenderer)Activator.CreateInstance(type) : new DefaultRenderer();
		Renderers.AddOrUpdate(element, renderer);
		renderer.SetElement(element);
		Forms.SendViewInitialized(element, renderer.NativeView);
		return renderer;
	}

	public static IVisualElementRenderer GetRenderer(VisualElement element) => Renderers.TryGetValue(element, out var renderer) ? renderer : null;
}

// A UIView for the element, with its children's renderers as subviews.
public class VisualElementRenderer<TElement> : UIView, IVisualElementRenderer where TElement : VisualElement
{
	public TElement Element { get; private set; }
	VisualElement IVisualElementRenderer.Element => Element;
	public virtual UIView NativeView => this;
	void IVisualElementRenderer.SetElement(VisualElement element) => SetElement((TElement)element);

	public void SetElement(TElement element)
	{
		var old = Element;
		if (old != null)
		{
			old.PropertyChanged -= OnElementPropertyChanged;
			old.FocusChangeRequested -= OnFocusChangeRequested;
		}

		Element = element;
		element.PropertyChanged += OnElementPropertyChanged;
		element.FocusChangeRequested += OnFocusChangeRequested;
		OnElementChanged(new ElementChangedEventArgs<TElement>(old, element));
		foreach (var child in ((IElementController)element).LogicalChildren.OfType<VisualElement>())
		{
			AddSubview(Platform.CreateRenderer(child).NativeView);
		}
	}

	protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e)
	{
		SetBackgroundColor(Element.BackgroundColor);
		UpdateFrame();
	}

	protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		if (e.PropertyName == VisualElement.BackgroundColorProperty.PropertyName)
		{
			SetBackgroundColor(Element.BackgroundColor);
		}
		else if (e.PropertyName == VisualElement.WidthProperty.PropertyName || e.PropertyName == VisualElement.HeightProperty.PropertyName)
		{
			UpdateFrame();
		}
	}

	protected virtual void SetBackgroundColor(Color color) => BackgroundColor = color == Color.Default ? null : color.ToUIColor();

	protected void SetFocused(bool focused) => ((IElementController)Element).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, focused);

	void UpdateFrame()
	{
		if (Element.Width >= 0 && Element.Height >= 0)
		{
			Frame = new CGRect(Element.X, Element.Y, Element.Width, Element.Height);
		}
	}

	// Element.Focus()/Unfocus() make the native view first responder or resign.
	void OnFocusChangeRequested(object sender, VisualElement.FocusRequestArgs e)
	{
		e.Result = e.Focus ? NativeView.BecomeFirstResponder() : NativeView.ResignFirstResponder();
		if (e.Result)
		{
			SetFocused(e.Focus);
		}
	}
}

public class DefaultRenderer : VisualElementRenderer<VisualElement>
{
}

// Hosts a native control (Control), made by CreateNativeControl for the first element.
public class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : UIView
{
	public TNativeView Control { get; private set; }
	public override UIView NativeView => Control ?? (UIView)this;
	protected virtual TNativeView CreateNativeControl() => null;

	// Copies the element's state for the property (null: all) to the control.
	internal virtual void Update(string propertyName)
	{
	}

	protected void SetNativeControl(TNativeView uiview)
	{
		Control = uiview;
		uiview.Frame = Bounds;
		AddSubview(uiview);
		SetBackgroundColor(Element.BackgroundColor);
	}

	protected override void OnElementChanged(ElementChangedEventArgs<TView> e)
	{
		base.OnElementChanged(e);
		if (Control == null && CreateNativeControl() is TNativeView control)
		{
			SetNativeControl(control);
		}

		if (Control != null)
		{
			Update(null);
		}
	}

	protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		base.OnElementPropertyChanged(sender, e);
		if (Control != null)
		{
			Update(e.PropertyName);
		}
	}

	protected override void SetBackgroundColor(Color color)
	{
		if (Control != null)
		{
			Control.BackgroundColor = color == Color.Default ? null : color.ToUIColor();
		}
	}

	public override void LayoutSubviews()
	{
		if (Control != null)
		{
			Control.Frame = Bounds;
		}
	}
}

// Puts the main page in the window, presents modal pages and passes the life cycle on to Forms.
public class FormsApplicationDelegate : UIApplicationDelegate
{
	Application _application;

	protected void LoadApplication(Application application)
	{
		if (_application != null)
		{
			_application.PropertyChanged -= OnApplicationPropertyChanged;
			_application.ModalPushed -= OnModalPushed;
		}

		_application = application ?? throw new ArgumentNullException(nameof(application));
		Application.Current = application;
		application.PropertyChanged += OnApplicationPropertyChanged;
		application.ModalPushed += OnModalPushed;
	}

	public override bool FinishedLaunching(UIApplication uiApplication, NSDictionary launchOptions)
	{
		if (_application == null)
		{
			throw new InvalidOperationException("You MUST invoke LoadApplication () before calling base.FinishedLaunching ()");
		}

		base.Window ??= new UIWindow();
		SetMainPage();
		base.Window.MakeKeyAndVisible();
		_application.SendStart();
		return true;
	}

	public override void DidEnterBackground(UIApplication uiApplication) => _application?.SendSleep();

	void OnApplicationPropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		if (e.PropertyName == nameof(Application.MainPage) && base.Window != null)
		{
			SetMainPage();
		}
	}

	void SetMainPage()
	{
		var page = _application.MainPage;
		if (page != null)
		{
			base.Window.RootViewController = new UIViewController { View = Platform.CreateRenderer(page).NativeView };
			// Logs the title of each page set as root to the console, whereas the Xamarin.Forms
			// FormsApplicationDelegate writes nothing there.
			Console.WriteLine($"[iOS] showing {page.Title}");
		}
	}

	// Over the top view controller; the page stays in the navigation's ModalStack.
	void OnModalPushed(object sender, ModalPushedEventArgs e)
	{
		var top = base.Window.RootViewController;
		while (top.PresentedViewController != null)
		{
			top = top.PresentedViewController;
		}

		top.PresentViewController(new UIViewController { Title = e.Modal.Title, View = Platform.CreateRenderer(e.Modal).NativeView }, true, null);
	}
}

// Only the type is used (a `using static` in the app).
public class TableViewRenderer
{
}
