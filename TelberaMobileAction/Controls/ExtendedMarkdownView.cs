/*
 * Turns Markdown text into HTML with Markdig and shows it in a WebView, replacing its Source on
 * every change.
 */
using Markdig;
using Xamarin.Forms;

namespace Telbera.MobileAction.Controls
{
    /// <summary>
    /// A web view that shows its MarkdownText rendered as HTML.
    /// </summary>
    public class ExtendedMarkdownView : WebView
    {
        public static readonly BindableProperty MarkdownTextProperty =
            BindableProperty.Create(nameof(MarkdownText), typeof(string), typeof(ExtendedMarkdownView), null, propertyChanged: OnMarkdownTextChanged);

        public string MarkdownText
        {
            get => (string)GetValue(MarkdownTextProperty);
            set => SetValue(MarkdownTextProperty, value);
        }

        /// <summary>
        /// Each change renders the whole text again. Null becomes empty, so clearing MarkdownText
        /// shows a blank page rather than passing null to Markdown.ToHtml.
        /// </summary>
        private static void OnMarkdownTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((ExtendedMarkdownView)bindable).Source = new HtmlWebViewSource { Html = Markdown.ToHtml((string)newValue ?? string.Empty) };
        }
    }
}
