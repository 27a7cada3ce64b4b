// Stand-in for Xamarin.iOS UIKit views: UIView, controls, text inputs, pickers, toolbars, windows and gestures.
#pragma warning disable CS9113 // a stand-in may ignore an argument
using System;
using System.Collections.Generic;
using CoreAnimation;
using CoreGraphics;
using Foundation;

namespace UIKit;

public class UIView : NSObject
{
	static UIView _firstResponder;
	readonly List<UIView> _subviews = new();
	public UIView[] Subviews => _subviews.ToArray();
	readonly List<UIGestureRecognizer> _gestures = new();
	UIView _superview;
	CGRect _frame;
	bool _needsDisplay;
	bool _needsLayout;
	internal UIViewController Controller;

	public UIView() : this(CGRect.Empty)
	{
	}

	public UIView(CGRect frame)
	{
		Frame = frame;
	}

	public CGRect Frame
	{
		get => _frame;
		set
		{
			var resized = value.Size != _frame.Size;
			_frame = value;
			Layer.Frame = value;
			if (resized)
			{
				SetNeedsLayout();
			}
		}
	}

	/// <summary>
	/// Bounds here always starts at 0,0 and cannot be set; in UIKit it is settable and its origin
	/// can move, as a scroll view's does.
	/// </summary>
	public CGRect Bounds => new CGRect(0, 0, _frame.Width, _frame.Height);
	public CALayer Layer { get; } = new CALayer();
	public UIColor BackgroundColor { get; set; }
	public UIColor TintColor { get; set; }
	public bool UserInteractionEnabled { get; set; } = true;
	public UIViewContentMode ContentMode { get; set; }
	public string AccessibilityIdentifier { get; set; }
	public UIGestureRecognizer[] GestureRecognizers => _gestures.ToArray();
	public bool IsFirstResponder => _firstResponder == this;
	public virtual bool CanBecomeFirstResponder => false;

	public void AddSubview(UIView view)
	{
		view.RemoveFromSuperview();
		_subviews.Add(view);
		view._superview = this;
		Layer.AddSublayer(view.Layer);
		SetNeedsLayout();
	}

	public void RemoveFromSuperview()
	{
		_superview?._subviews.Remove(this);
		Layer.RemoveFromSuperLayer();
		_superview = null;
	}

	public void AddGestureRecognizer(UIGestureRecognizer gestureRecognizer)
	{
		_gestures.Add(gestureRecognizer);
		gestureRecognizer.View = this;
	}

	// One Draw(Bounds) on the next run loop pass.
	public void SetNeedsDisplay()
	{
		if (!_needsDisplay)
		{
			_needsDisplay = true;
			NSRunLoop.Main.Post(() =>
			{
				_needsDisplay = false;
				Draw(Bounds);
			});
		}
	}

	// LayoutSubviews (then the controller's ViewDidLayoutSubviews) on the next run loop pass.
	public void SetNeedsLayout()
	{
		if (!_needsLayout)
		{
			_needsLayout = true;
			NSRunLoop.Main.Post(LayoutIfNeeded);
		}
	}

	void LayoutIfNeeded()
	{
		if (_needsLayout)
		{
			_needsLayout = false;
			LayoutSubviews();
			Controller?.ViewDidLayoutSubviews();
		}

		foreach (var view in _subviews.ToArray())
		{
			view.LayoutIfNeeded();
		}
	}

	public virtual void LayoutSubviews()
	{
	}

	public virtual void Draw(CGRect rect)
	{
	}

	// One first responder at a time: the current one resigns.
	public bool BecomeFirstResponder()
	{
		// No window check is made here; UIKit makes a view first responder only when it is in a
		// window's view hierarchy.
		if (!IsFirstResponder && CanBecomeFirstResponder)
		{
			_firstResponder?.ResignFirstResponder();
			_firstResponder = this;
			FirstResponderChanged(true);
		}

		return IsFirstResponder;
	}

	public bool ResignFirstResponder()
	{
		if (IsFirstResponder)
		{
			_firstResponder = null;
			FirstResponderChanged(false);
		}

		return true;
	}

	internal virtual void FirstResponderChanged(bool isFirst)
	{
	}
}

public class UIControl(CGRect frame) : UIView(frame)
{
	public UIControl() : this(CGRect.Empty)
	{
	}

	public virtual bool Selected { get; set; }
	/// <summary>
	/// State here is only ever Selected or Normal; in UIKit it can also carry the Highlighted and
	/// Disabled flags, alone or combined.
	/// </summary>
	public UIControlState State => Selected ? UIControlState.Selected : UIControlState.Normal;
	public event EventHandler TouchUpInside;
	public event EventHandler ValueChanged;
	public event EventHandler EditingChanged;

	public void SendActionForControlEvents(UIControlEvent events)
	{
		// Only these three events are raised, each through its own C# event, and any other bits
		// set in events are ignored; UIKit sends every matching control event to its registered
		// targets.
		foreach (var (e, handler) in new[] { (UIControlEvent.TouchUpInside, TouchUpInside), (UIControlEvent.ValueChanged, ValueChanged), (UIControlEvent.EditingChanged, EditingChanged) })
		{
			if ((events & e) != 0)
			{
				handler?.Invoke(this, EventArgs.Empty);
			}
		}
	}
}

// Title, title colour and image per state; a state without its own uses Normal's.
public class UIButton : UIControl
{
	readonly Dictionary<UIControlState, string> _titles = new();
	readonly Dictionary<UIControlState, UIColor> _titleColors = new();
	readonly Dictionary<UIControlState, UIImage> _images = new();

	public UIButton() : this(CGRect.Empty)
	{
	}

	public UIButton(CGRect frame) : base(frame)
	{
		AddSubview(ImageView);
		AddSubview(TitleLabel);
	}

	public UILabel TitleLabel { get; } = new UILabel();
	public UIImageView ImageView { get; } = new UIImageView();
	public UIEdgeInsets ImageEdgeInsets { get; set; }
	public UIEdgeInsets TitleEdgeInsets { get; set; }
	public void SetTitle(string title, UIControlState forState) => Set(_titles, title, forState);
	public string Title(UIControlState state) => For(_titles, state);
	public void SetTitleColor(UIColor color, UIControlState forState) => Set(_titleColors, color, forState);
	public UIColor TitleColor(UIControlState state) => For(_titleColors, state);
	public void SetImage(UIImage image, UIControlState forState) => Set(_images, image, forState);

	public override bool Selected
	{
		get => base.Selected;
		set
		{
			base.Selected = value;
			Refresh();
		}
	}

	void Set<T>(Dictionary<UIControlState, T> map, T value, UIControlState state)
	{
		map[state] = value;
		Refresh();
	}

	static T For<T>(Dictionary<UIControlState, T> map, UIControlState state) =>
		map.TryGetValue(state, out var value) && value != null ? value : map.GetValueOrDefault(UIControlState.Normal);

	void Refresh()
	{
		TitleLabel.Text = For(_titles, State);
		TitleLabel.TextColor = For(_titleColors, State);
		ImageView.Image = For(_images, State);
	}
}

public class UILabel : UIView
{
	public UILabel() => UserInteractionEnabled = false;

	public string Text { get; set; }
	public UIColor TextColor { get; set; } = UIColor.Black;
	public UIFont Font { get; set; } = UIFont.SystemFontOfSize(17);
}

public class UITextField : UIControl
{
	public string Text { get; set; } = "";
	public UIColor TextColor { get; set; } = UIColor.Black;
	public UIView InputView { get; set; }
	public UIView InputAccessoryView { get; set; }
	public override bool CanBecomeFirstResponder => true;
	public event EventHandler Started;
	public event EventHandler Ended;

	internal override void FirstResponderChanged(bool isFirst)
	{
		UIKeyboard.Slide(isFirst);
		(isFirst ? Started : Ended)?.Invoke(this, EventArgs.Empty);
	}
}

public class UITextView(CGRect frame) : UIView(frame)
{
	public string Text { get; set; } = "";
	public UIColor TextColor { get; set; }
	public bool Editable { get; set; } = true;
	public bool ScrollEnabled { get; set; } = true;
	public UIEdgeInsets ContentInset { get; set; }
	public UIEdgeInsets TextContainerInset { get; set; } = new UIEdgeInsets(8, 0, 8, 0);
	public UIDataDetectorType DataDetectorTypes { get; set; }
	public UIStringAttributes LinkTextAttributes { get; set; }
	public UITextAlignment TextAlignment { get; set; } = UITextAlignment.Natural;
	public override bool CanBecomeFirstResponder => true;
	public event EventHandler Started;
	public event EventHandler Ended;
	public event EventHandler Changed;

	// Stand-in hook: the person types; Text is set and Changed raised.
	public void UserTypes(string text)
	{
		Text = text;
		Changed?.Invoke(this, EventArgs.Empty);
	}

	internal override void FirstResponderChanged(bool isFirst)
	{
		if (Editable)
		{
			UIKeyboard.Slide(isFirst);
		}

		(isFirst ? Started : Ended)?.Invoke(this, EventArgs.Empty);
	}
}

public class UISearchBar : UIView
{
	public string Text { get; set; } = "";
	public override bool CanBecomeFirstResponder => true;
	internal override void FirstResponderChanged(bool isFirst) => UIKeyboard.Slide(isFirst);

	readonly Dictionary<UIControlState, UIImage> _fieldImages = new();
	public void SetSearchFieldBackgroundImage(UIImage backgroundImage, UIControlState state) => _fieldImages[state] = backgroundImage;
	public UIImage GetSearchFieldBackgroundImage(UIControlState state) => _fieldImages.GetValueOrDefault(state);
}

public class UIImageView : UIView
{
	public UIImage Image { get; set; }
}

public class UIPickerView() : UIView(new CGRect(0, 0, 390, 216))
{
}

public class UIDatePicker() : UIControl(new CGRect(0, 0, 390, 216))
{
	public NSLocale Locale { get; set; }
}

public class UIToolbar : UIView
{
	public UIBarButtonItem[] Items { get; set; } = Array.Empty<UIBarButtonItem>();
}

public class UIBarButtonItem(UIBarButtonSystemItem systemItem) : NSObject
{
	public UIColor TintColor { get; set; }
}

public class UIWindow() : UIView(UIScreen.MainScreen.Bounds)
{
	UIViewController _root;

	public UIViewController RootViewController
	{
		get => _root;
		set
		{
			_root?.View.RemoveFromSuperview();
			_root?.SetAppeared(false);
			_root = value;
			if (value != null)
			{
				value.View.Frame = Bounds;
				AddSubview(value.View);
				value.SetAppeared(UIApplication.SharedApplication.KeyWindow == this);
			}
		}
	}

	public void MakeKeyAndVisible()
	{
		UIApplication.SharedApplication.MakeKey(this);
		_root?.SetAppeared(true);
	}
}

public abstract class UIGestureRecognizer(Action action) : NSObject
{
	public UIView View { get; internal set; }

	// Stand-in hook: the person's finger makes the gesture; its action runs where the view takes touches.
	public void PerformGesture()
	{
		if (View?.UserInteractionEnabled != false)
		{
			action();
		}
	}
}

public class UITapGestureRecognizer(Action action) : UIGestureRecognizer(action)
{
}

public class UILongPressGestureRecognizer(Action action) : UIGestureRecognizer(action)
{
}
