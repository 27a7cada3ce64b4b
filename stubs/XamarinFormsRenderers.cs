// Stand-in for Xamarin.Forms' iOS renderers: each makes UIKit's native control and keeps it in step.
using System;
using System.IO;
using CoreGraphics;
using Foundation;
using UIKit;
using WebKit;
using Xamarin.Forms;
using Xamarin.Forms.Platform.iOS;

[assembly: ExportRenderer(typeof(Button), typeof(ButtonRenderer))]
[assembly: ExportRenderer(typeof(Label), typeof(LabelRenderer))]
[assembly: ExportRenderer(typeof(Entry), typeof(EntryRenderer))]
[assembly: ExportRenderer(typeof(Editor), typeof(EditorRenderer))]
[assembly: ExportRenderer(typeof(SearchBar), typeof(SearchBarRenderer))]
[assembly: ExportRenderer(typeof(Picker), typeof(PickerRenderer))]
[assembly: ExportRenderer(typeof(Image), typeof(ImageRenderer))]
[assembly: ExportRenderer(typeof(TimePicker), typeof(TimePickerRenderer))]
[assembly: ExportRenderer(typeof(WebView), typeof(WkWebViewRenderer))]

namespace Xamarin.Forms.Platform.iOS;

static class RendererHelpers
{
	internal static bool Is(string propertyName, BindableProperty property) => propertyName == null || propertyName == property.PropertyName;
	internal static UIColor TextColor(Color color) => color == Color.Default ? UIColor.Black : color.ToUIColor();

	// A text field with the picker as input and a toolbar (flexible space, Done) above.
	internal static UITextField PickerField(UIView inputView, Action<bool> focused)
	{
		var field = new UITextField { InputView = inputView };
		field.InputAccessoryView = new UIToolbar { Items = new[] { new UIBarButtonItem(UIBarButtonSystemItem.FlexibleSpace), new UIBarButtonItem(UIBarButtonSystemItem.Done) } };
		field.Started += (s, e) => focused(true);
		field.Ended += (s, e) => focused(false);
		return field;
	}
}

public class ButtonRenderer : ViewRenderer<Button, UIButton>
{
	protected override UIButton CreateNativeControl()
	{
		var button = new UIButton();
		button.TouchUpInside += (s, e) => ((IButtonController)Element).SendClicked();
		return button;
	}

	internal override void Update(string propertyName)
	{
		if (RendererHelpers.Is(propertyName, Button.TextProperty))
		{
			Control.SetTitle(Element.Text, UIControlState.Normal);
		}

		if (RendererHelpers.Is(propertyName, Button.TextColorProperty))
		{
			Control.SetTitleColor(Element.TextColor == Color.Default ? UIColor.FromRGB(0, 122, 255) : Element.TextColor.ToUIColor(), UIControlState.Normal);
		}

		if (RendererHelpers.Is(propertyName, Button.FontSizeProperty))
		{
			Control.TitleLabel.Font = UIFont.SystemFontOfSize((nfloat)Element.FontSize);
		}
	}
}

public class LabelRenderer : ViewRenderer<Label, UILabel>
{
	protected override UILabel CreateNativeControl() => new UILabel();

	internal override void Update(string propertyName)
	{
		// FormattedText is flattened to a plain string here, whereas Xamarin.Forms keeps span
		// styling as attributed text.
		Control.Text = Element.FormattedText?.ToString() ?? Element.Text;
		Control.TextColor = RendererHelpers.TextColor(Element.TextColor);
		var size = (nfloat)Element.FontSize;
		// Bold is ignored here, unlike Xamarin.Forms, which applies both Bold and Italic.
		Control.Font = (Element.FontAttributes & FontAttributes.Italic) != 0 ? UIFont.ItalicSystemFontOfSize(size) : UIFont.SystemFontOfSize(size);
	}
}

// An edit of the field (EditingChanged) sets the element's Text.
public class EntryRenderer : ViewRenderer<Entry, UITextField>
{
	protected override UITextField CreateNativeControl()
	{
		var field = new UITextField();
		field.EditingChanged += (s, e) => ((IElementController)Element).SetValueFromRenderer(Entry.TextProperty, field.Text);
		field.Started += (s, e) => SetFocused(true);
		field.Ended += (s, e) => SetFocused(false);
		return field;
	}

	internal override void Update(string propertyName)
	{
		Control.Text = Element.Text ?? "";
		Control.TextColor = RendererHelpers.TextColor(Element.TextColor);
	}
}

// An edit of the text view (Changed) sets the element's Text.
public class EditorRenderer : ViewRenderer<Editor, UITextView>
{
	protected override UITextView CreateNativeControl()
	{
		var view = new UITextView(CGRect.Empty);
		view.Changed += (s, e) => ((IElementController)Element).SetValueFromRenderer(Editor.TextProperty, view.Text);
		view.Started += (s, e) => SetFocused(true);
		view.Ended += (s, e) => SetFocused(false);
		return view;
	}

	internal override void Update(string propertyName)
	{
		Control.Text = Element.Text ?? "";
		Control.Editable = !Element.IsReadOnly;
		Control.TextColor = RendererHelpers.TextColor(Element.TextColor);
	}
}

public class SearchBarRenderer : ViewRenderer<SearchBar, UISearchBar>
{
	protected override UISearchBar CreateNativeControl() => new UISearchBar();
	/// <summary>
	/// Typing in the bar never updates the element's Text here, unlike Xamarin.Forms, which writes
	/// it back and raises SearchButtonPressed.
	/// </summary>
	internal override void Update(string propertyName) => Control.Text = Element.Text ?? "";
}

public class PickerRenderer : ViewRenderer<Picker, UITextField>
{
	/// <summary>
	/// The UIPickerView gets no items and Done gets no action here, so SelectedIndex never changes
	/// from the device, unlike Xamarin.Forms.
	/// </summary>
	protected override UITextField CreateNativeControl() => RendererHelpers.PickerField(new UIPickerView(), SetFocused);

	internal override void Update(string propertyName)
	{
		Control.Text = Element.SelectedIndex >= 0 && Element.SelectedIndex < Element.Items.Count ? Element.Items[Element.SelectedIndex] : "";
		Control.TextColor = RendererHelpers.TextColor(Element.TextColor);
	}
}

public class TimePickerRenderer : ViewRenderer<TimePicker, UITextField>
{
	/// <summary>
	/// The date picker keeps its default mode and never writes Time back here; Xamarin.Forms uses
	/// time mode and updates Time.
	/// </summary>
	protected override UITextField CreateNativeControl() => RendererHelpers.PickerField(new UIDatePicker(), SetFocused);

	internal override void Update(string propertyName)
	{
		Control.Text = DateTime.Today.Add(Element.Time).ToString(Element.Format);
		Control.TextColor = RendererHelpers.TextColor(Element.TextColor);
	}
}

// A file image source is read beside the app.
public class ImageRenderer : ViewRenderer<Image, UIImageView>
{
	protected override UIImageView CreateNativeControl() => new UIImageView();

	internal override void Update(string propertyName)
	{
		Control.ContentMode = Element.Aspect == Aspect.Fill ? UIViewContentMode.ScaleToFill
			: Element.Aspect == Aspect.AspectFill ? UIViewContentMode.ScaleAspectFill : UIViewContentMode.ScaleAspectFit;
		// Only file sources load here; Xamarin.Forms also loads URI and stream sources.
		Control.Image = Element.Source is FileImageSource file && !string.IsNullOrEmpty(file.File) ? UIImage.FromFile(file.File) : null;
	}
}

// Loads the WebView's source (HTML or URL), and again when the source changes.
public class WkWebViewRenderer : WKWebView, IVisualElementRenderer, IWebViewDelegate
{
	public WkWebViewRenderer() : base(CGRect.Empty, new WKWebViewConfiguration())
	{
	}

	public VisualElement Element { get; private set; }
	public UIView NativeView => this;

	public void SetElement(VisualElement element)
	{
		var old = Element;
		if (old != null)
		{
			old.PropertyChanged -= OnSourceChanged;
		}

		Element = element;
		element.PropertyChanged += OnSourceChanged;
		OnElementChanged(new VisualElementChangedEventArgs(old, element));
		(element as WebView)?.Source?.Load(this);
	}

	protected virtual void OnElementChanged(VisualElementChangedEventArgs e)
	{
	}

	void OnSourceChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		if (e.PropertyName == WebView.SourceProperty.PropertyName)
		{
			(Element as WebView)?.Source?.Load(this);
		}
	}

	public void LoadHtml(string html, string baseUrl) => LoadHtmlString(html, string.IsNullOrEmpty(baseUrl) ? null : new NSUrl(baseUrl));
	public void LoadUrl(string url) => LoadRequest(new NSUrlRequest(url.StartsWith("/") || File.Exists(url) ? NSUrl.FromFilename(url) : new NSUrl(url)));
}
