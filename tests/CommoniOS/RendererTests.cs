/*
 * Checks that each Telbera custom control gets its registered iOS renderer and that the renderer
 * keeps the element and the native control in step. Render goes through Platform.CreateRenderer,
 * so the renderer is found by registration and then cast to the expected type. Each test then
 * drives either the native side (touches, gestures, focus, layout) or the element side, and
 * asserts on the other.
 */
using System.Linq;
using CoreAnimation;
using Telbera.Common.Controls;
using Telbera.Common.iOS.Renderers;
using UIKit;
using Xamarin.Forms;
using Xamarin.Forms.Platform.iOS;
using Xunit;
using CheckBox = Telbera.Common.Controls.CheckBox;

namespace Telbera.Tests;

public class RendererTests
{
    readonly string _home = TestHost.Home;

    /// <summary>
    /// The cast throws if the element is registered to another renderer, or to none, which gives
    /// DefaultRenderer.
    /// </summary>
    static T Render<T>(VisualElement element) => (T)Platform.CreateRenderer(element);

    [Fact]
    public void CheckBoxTogglesAndRecoloursOnTouch()
    {
        var box = new CheckBox { Text = "Agree", FontSize = 13, SelectColor = Color.Red, UnselectColor = Color.Blue };
        var button = Render<CheckBoxRenderer>(box).Control;
        Assert.True(button.TitleLabel.Font.IsItalic && button.TitleLabel.Font.PointSize == 13);
        // Each touch should flip IsChecked and Selected and switch the Normal-state (0) title
        // colour between SelectColor and UnselectColor.
        button.SendActionForControlEvents(UIControlEvent.TouchUpInside);
        Assert.Equal((true, true, Color.Red.ToUIColor()), (box.IsChecked, button.Selected, button.TitleColor(0)));
        button.SendActionForControlEvents(UIControlEvent.TouchUpInside);
        Assert.Equal((false, false, Color.Blue.ToUIColor()), (box.IsChecked, button.Selected, button.TitleColor(0)));
        // Checks the element-to-native direction, both for a later change and for IsChecked
        // already set when rendering.
        box.IsChecked = true;
        Assert.True(button.Selected);
        Assert.True(Render<CheckBoxRenderer>(new CheckBox { IsChecked = true }).Control.Selected);
    }

    [Fact]
    public void EntryControlCaretFollowsTextColor()
    {
        var field = Render<EntryControlRenderer>(new EntryControl { TextColor = Color.Red }).Control;
        Assert.Equal(Color.Red.ToUIColor(), field.TintColor);
    }

    [Fact]
    public void ExtendedEditorFocusMovesFirstResponder()
    {
        var editor = new ExtendedEditor();
        var view = Render<ExtendedEditorRenderer>(editor).Control;
        IElementController controller = editor;
        // Focus is changed through the IsFocused key rather than Focus(), so the renderer itself
        // must react to the property.
        controller.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
        Assert.True(view.IsFirstResponder);
        controller.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
        Assert.False(view.IsFirstResponder);
    }

    [Fact]
    public void SearchBarTextColorSetsFieldImage()
    {
        var bar = new ExtendedSearchBar { BackgroundColor = Color.Green };
        // Sizing first gives a 300 by 44 frame; the frame is set only for non-negative Width and
        // Height.
        bar.Layout(new Rectangle(0, 0, 300, 44));
        var search = Render<ExtendedSearchBarRenderer>(bar).Control;
        bar.TextColor = Color.Red;
        // Changing TextColor should redraw the field background as a 37 by 37 image of the bar's
        // BackgroundColor, read at its last pixel (36, 36).
        var image = search.GetSearchFieldBackgroundImage(0);
        Assert.Equal((37, 37), ((int)image.Size.Width, (int)image.Size.Height));
        Assert.Equal(Color.Green.ToUIColor(), image.ColorAt(36, 36));
    }

    [Fact]
    public void LongClickLabelReportsLongPressAndTap()
    {
        var label = new LongClickLabel();
        var events = "";
        label.LongPressed += (s, e) => events += "long ";
        label.Tapped += (s, e) => events += "tap";
        var gestures = Render<LongClickLabelRenderer>(label).Control.GestureRecognizers;
        gestures.OfType<UILongPressGestureRecognizer>().Single().PerformGesture();
        gestures.OfType<UITapGestureRecognizer>().Single().PerformGesture();
        Assert.Equal("long tap", events);
    }

    [Fact]
    public void ThemeButtonDrawsItsGradient()
    {
        var button = new ThemeButton();
        FormsGradient.SetHasGradient(button, true);
        FormsGradient.SetStartColor(button, Color.Red);
        FormsGradient.SetEndColor(button, Color.Blue);
        var control = Render<ThemeButtonRenderer>(button).Control;
        TestHost.Run();
        var gradient = Assert.IsType<CAGradientLayer>(control.Layer.Sublayers[0]);
        Assert.Equal(new[] { Color.Red.ToCGColor(), Color.Blue.ToCGColor() }, gradient.Colors);
    }

    [Fact]
    public void TimePicker24HourIsBritish()
    {
        // The control's InputView should be the date picker; the en_GB locale gives it a 24-hour
        // clock.
        var picker = Assert.IsType<UIDatePicker>(Render<TimePicker24HourRenderer>(new TimePicker24Hour()).Control.InputView);
        Assert.Equal("en_GB", picker.Locale.LocaleIdentifier);
        Assert.Equal((UIColor.White, UIColor.FromRGB(120, 122, 124)), (picker.BackgroundColor, picker.TintColor));
    }

    [Fact]
    public void PlainRenderersRender()
    {
        Assert.Equal("a", Render<AutoWidthLabelRenderer>(new AutoWidthLabel { Text = "a" }).Control.Text);
        Assert.Equal("b", Render<LogoLabelRenderer>(new LogoLabel { Text = "b" }).Control.Text);
        // The Label content is expected as the view's single subview, made by the child loop in
        // SetElement.
        var view = Render<ExtendedContentViewRenderer>(new ExtendedContentView { Content = new Label { Text = "c" } });
        Assert.Equal("c", Assert.IsType<UILabel>(view.Subviews.Single()).Text);
    }
}
