/*
 * Renders Xamarin.Forms controls with Platform.CreateRenderer and checks the native UIKit and
 * WebKit views they turn into. Each test builds an element, creates its renderer, drives one
 * interaction such as a click, tap, draw or layout, and then asserts on the native view, on the
 * printed output or on the controller that ends up on top. TestHost captures the console, pumps
 * the main run loop and finds the presented controller, so results that the renderers post to the
 * run loop are visible to the asserts.
 */
using System.Linq;
using Telbera.Common.Controls;
using Telbera.MobileAction.Controls;
using CoreAnimation;
using CoreGraphics;
using MobileCoreServices;
using UIKit;
using WebKit;
using Xamarin.Forms;
using Xamarin.Forms.Platform.iOS;
using Xunit;
using ThemeButton = Telbera.MobileAction.Controls.ThemeButton;

namespace Telbera.Tests;

public class AppRendererTests
{
    /// <summary>
    /// xUnit builds a new instance for every test, so the app is launched again before each one.
    /// </summary>
    public AppRendererTests()
    {
        AppHost.Launch();
    }

    /// <summary>
    /// Casts the renderer's NativeView to the expected UIKit type, so a control that renders as a
    /// different view fails with an InvalidCastException.
    /// </summary>
    static TNative Render<TNative>(VisualElement element) where TNative : UIView
    {
        return (TNative)Platform.CreateRenderer(element).NativeView;
    }

    [Fact]
    public void ActionDetailsLabelButtonTracksTheClickAndOpensTheSite()
    {
        var label = new ActionDetailsLabel();
        // The renderer is created only for its effect on the label, and the result is discarded.
        Platform.CreateRenderer(label);
        // Relies on the button being the second child of the label's StackLayout.
        var button = (Xamarin.Forms.Button)((StackLayout)label.Content).Children[1];

        // Captures what the click prints, plus 0.2 s of run loop, so work the click posts to the
        // run loop is included in the output.
        var printed = TestHost.Printed(() => ((IButtonController)button).SendClicked());

        Assert.Contains("[AppCenter] event: Link clicked", printed);
        Assert.Contains("[iOS] open URL: http://www.telbera.com", printed);
    }

    [Theory]
    [InlineData(typeof(FileButton), UTType.Data)]
    [InlineData(typeof(FolderButton), UTType.Folder)]
    public void FileAndFolderButtonsPresentTheirPickers(System.Type buttonType, string documentType)
    {
        // Each InlineData type must derive from the common ImageButton, or the cast throws.
        var button = (Telbera.Common.Controls.ImageButton)System.Activator.CreateInstance(buttonType);
        Platform.CreateRenderer(button);

        ((TapGestureRecognizer)button.GestureRecognizers[0]).SendTapped(button);
        // The picker is presented through the run loop, so the loop must run before Presented
        // walks the controller stack.
        TestHost.Run();

        var picker = Assert.IsType<UIDocumentPickerViewController>(TestHost.Presented());
        Assert.Equal(new[] { documentType }, picker.AllowedUTIs);
    }

    [Fact]
    public void PickerToolbarItemsAreBlueAndImagesFitTheirAspect()
    {
        // A Picker renders as a UITextField, and its toolbar is the text field's input accessory
        // view. Only the first two items are checked.
        var toolbar = (UIToolbar)Render<UITextField>(new Picker()).InputAccessoryView;

        Assert.All(toolbar.Items.Take(2), item => Assert.Equal(UIColor.Blue, item.TintColor));
        Assert.Equal(UIViewContentMode.ScaleAspectFit, Render<UIImageView>(new Image()).ContentMode);
    }

    [Fact]
    public void MenuItemsAndThemeButtonsGetTheirGradientAndLoginIsBlack()
    {
        var item = new MenuListItem();
        var button = new ThemeButton { StyleId = "Login" };
        foreach (var element in new VisualElement[] { item, button })
        {
            FormsGradient.SetHasGradient(element, true);
            FormsGradient.SetStartColor(element, Color.Red);
            FormsGradient.SetEndColor(element, Color.Blue);
        }

        var itemRenderer = (UIView)Platform.CreateRenderer(item);
        var buttonRenderer = (ButtonRenderer)Platform.CreateRenderer(button);
        // The draw uses a 100×40 rect, but the asserts expect 280×52, so the gradient frame has to
        // follow the later Layout calls.
        buttonRenderer.Draw(new CGRect(0, 0, 100, 40));
        item.Layout(new Rectangle(0, 0, 280, 52));
        button.Layout(new Rectangle(0, 0, 280, 52));

        foreach (var view in new[] { itemRenderer, buttonRenderer })
        {
            // Single throws if no sublayer, or more than one, is a two-colour CAGradientLayer.
            var gradient = view.Layer.Sublayers.OfType<CAGradientLayer>().Single(layer => layer.Colors?.Length == 2);
            Assert.Equal(new[] { Color.Red.ToCGColor(), Color.Blue.ToCGColor() }, gradient.Colors);
            Assert.Equal(new CGRect(0, 0, 280, 52), gradient.Frame);
        }

        // The StyleId "Login" set above is what makes this title black.
        Assert.Equal(UIColor.Black, buttonRenderer.Control.TitleColor(UIControlState.Normal));
    }

    [Fact]
    public void SelectableLabelShowsItsTextReadOnly()
    {
        var textView = Render<UITextView>(new SelectableLabel { Text = "Order 42" });

        Assert.Equal("Order 42", textView.Text);
        Assert.False(textView.Editable);
    }

    [Fact]
    public void MarkdownViewShowsItsMarkdownAsHtml()
    {
        var view = new ExtendedMarkdownView { MarkdownText = "# Plan" };

        Assert.Contains("<h1>Plan</h1>", Render<WKWebView>(view).LoadedHtml);
    }
}
