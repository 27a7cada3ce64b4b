// Stand-in for Xamarin.iOS UIKit view controllers: presentation, storyboards, the document picker and menu.
#pragma warning disable CS9113 // a stand-in may ignore an argument
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Foundation;

namespace UIKit;

public class UIViewController : NSObject
{
	UIView _view;
	bool _appeared;

	public UIView View
	{
		get
		{
			if (_view == null)
			{
				View = new UIView(UIScreen.MainScreen.Bounds);
			}

			return _view;
		}
		set
		{
			_view = value;
			value.Controller = this;
		}
	}

	public string Title { get; set; }
	public UIViewController ParentViewController { get; private set; }
	public UIViewController PresentedViewController { get; private set; }
	public UIViewController PresentingViewController { get; private set; }
	public virtual void AddChildViewController(UIViewController childController) => childController.ParentViewController = this;

	public virtual void ViewWillAppear(bool animated)
	{
	}

	public virtual void ViewWillDisappear(bool animated)
	{
	}

	public virtual void ViewDidLayoutSubviews()
	{
	}

	/// <summary>
	/// Presentation here is immediate and ignores animated: the presented view takes the full
	/// screen bounds, only ViewWillAppear runs, and the completion handler is posted to the run
	/// loop at once. UIKit animates the change, also calls ViewDidAppear and runs the handler only
	/// after the transition ends.
	/// </summary>
	public virtual void PresentViewController(UIViewController viewControllerToPresent, bool animated, Action completionHandler)
	{
		var name = viewControllerToPresent.Title ?? viewControllerToPresent.GetType().Name;
		if (PresentedViewController != null)
		{
			Console.WriteLine($"[iOS] warning: attempt to present {name} on {GetType().Name}, which is already presenting {PresentedViewController.GetType().Name}");
			return;
		}

		PresentedViewController = viewControllerToPresent;
		viewControllerToPresent.PresentingViewController = this;
		viewControllerToPresent.View.Frame = UIScreen.MainScreen.Bounds;
		Console.WriteLine($"[iOS] presented {name}");
		viewControllerToPresent.SetAppeared(true);
		Complete(completionHandler);
	}

	// Dismisses what this controller presents or, called on the presented controller, itself.
	public virtual void DismissViewController(bool animated, Action completionHandler)
	{
		var presenter = PresentedViewController != null ? this : PresentingViewController;
		var dismissed = presenter?.PresentedViewController;
		if (dismissed != null)
		{
			dismissed.PresentedViewController?.DismissViewController(false, null);
			presenter.PresentedViewController = null;
			dismissed.PresentingViewController = null;
			dismissed.SetAppeared(false);
			Console.WriteLine($"[iOS] dismissed {dismissed.GetType().Name}");
		}

		Complete(completionHandler);
	}

	static void Complete(Action completionHandler)
	{
		if (completionHandler != null)
		{
			NSRunLoop.Main.Post(completionHandler);
		}
	}

	internal void CloseThen(EventHandler raise)
	{
		DismissViewController(true, null);
		raise?.Invoke(this, EventArgs.Empty);
	}

	internal void SetAppeared(bool appear)
	{
		if (_appeared != appear)
		{
			_appeared = appear;
			(appear ? (Action<bool>)ViewWillAppear : ViewWillDisappear)(false);
		}
	}
}

// Controllers are the elements with an id (and storyboardIdentifier, customClass).
public class UIStoryboard : NSObject
{
	XDocument _document;
	string _name;

	public static UIStoryboard FromName(string name, NSBundle storyboardBundleOrNil)
	{
		// The bundle argument is ignored here and the main bundle is always searched; UIKit
		// searches the given bundle and uses the main bundle only when that argument is null.
		var path = Path.Combine(NSBundle.MainBundle.BundlePath, name + ".storyboard");
		return File.Exists(path) ? new UIStoryboard { _name = name, _document = XDocument.Load(path) }
			: throw new InvalidOperationException($"Could not find a storyboard named '{name}' in bundle {NSBundle.MainBundle.BundlePath}");
	}

	public UIViewController InstantiateInitialViewController()
	{
		var id = (string)_document.Root.Attribute("initialViewController");
		var scene = _document.Descendants().FirstOrDefault(e => id != null && (string)e.Attribute("id") == id);
		return scene == null ? null : Create(scene);
	}

	public UIViewController InstantiateViewController(string identifier) =>
		Create(_document.Descendants().FirstOrDefault(e => (string)e.Attribute("storyboardIdentifier") == identifier)
			?? throw new InvalidOperationException($"Storyboard ({_name}) doesn't contain a view controller with identifier '{identifier}'"));

	// The customClass ([Register] name or class name), else a plain UIViewController.
	static UIViewController Create(XElement scene)
	{
		var customClass = (string)scene.Attribute("customClass");
		var type = customClass == null ? null : AppAssemblies.FindRegistered(customClass, typeof(UIViewController));
		if (customClass != null && type == null)
		{
			Console.WriteLine($"[iOS] Unknown class {customClass} in Interface Builder file.");
		}

		// Only the controller object is made here; none of the scene's views, outlets or
		// attributes are loaded, unlike UIKit, which builds the controller from the storyboard's
		// contents.
		return (UIViewController)Activator.CreateInstance(type ?? typeof(UIViewController), true);
	}
}

public class UISplitViewController : UIViewController
{
}

public class UISplitViewControllerDelegate : NSObject
{
	public virtual void WillHideViewController(UISplitViewController svc, UIViewController aViewController, UIBarButtonItem barButtonItem, UIPopoverController pc)
	{
	}
}

public class UIPopoverController : NSObject
{
}

public class UIDocumentPickedEventArgs(NSUrl url) : EventArgs
{
	public NSUrl Url { get; } = url;
}

public class UIDocumentPickedAtUrlsEventArgs(NSUrl[] urls) : EventArgs
{
	public NSUrl[] Urls { get; } = urls;
}

public class UIDocumentMenuDocumentPickedEventArgs(UIDocumentPickerViewController documentPicker) : EventArgs
{
	public UIDocumentPickerViewController DocumentPicker { get; } = documentPicker;
}

public class UIDocumentPickerViewController(string[] allowedUTIs, UIDocumentPickerMode mode) : UIViewController
{
	public string[] AllowedUTIs { get; } = allowedUTIs;
	public event EventHandler<UIDocumentPickedEventArgs> DidPickDocument;
	public event EventHandler<UIDocumentPickedAtUrlsEventArgs> DidPickDocumentAtUrls;
	public event EventHandler WasCancelled;

	// Stand-in hook: the person picks; the picker closes. As iOS 11+ does, the delegate hears of the URLs
	// through DidPickDocumentAtUrls when it handles that, else of the first through DidPickDocument.
	public void UserPicks(params NSUrl[] urls)
	{
		DismissViewController(true, null);
		if (DidPickDocumentAtUrls != null)
		{
			DidPickDocumentAtUrls(this, new UIDocumentPickedAtUrlsEventArgs(urls));
		}
		else
		{
			DidPickDocument?.Invoke(this, new UIDocumentPickedEventArgs(urls[0]));
		}
	}

	// Stand-in hook: the person cancels; it closes and WasCancelled is raised.
	public void UserCancels() => CloseThen(WasCancelled);
}

public class UIDocumentMenuViewController(string[] allowedUTIs, UIDocumentPickerMode mode) : UIViewController
{
	public string[] AllowedUTIs { get; } = allowedUTIs;
	public event EventHandler<UIDocumentMenuDocumentPickedEventArgs> DidPickDocumentPicker;
	public event EventHandler WasCancelled;

	// Stand-in hook: the person chooses the document browser; the menu closes and hands over a new picker.
	public UIDocumentPickerViewController UserChoosesPicker()
	{
		var picker = new UIDocumentPickerViewController(AllowedUTIs, mode);
		DismissViewController(true, null);
		DidPickDocumentPicker?.Invoke(this, new UIDocumentMenuDocumentPickedEventArgs(picker));
		return picker;
	}

	// Stand-in hook: the person cancels; it closes and WasCancelled is raised.
	public void UserCancels() => CloseThen(WasCancelled);
}
