using System.IO;
using Xamarin.Forms;

namespace Telbera.MobileAction.ContentPages
{
    /// <summary>
    /// Shows one local file in a web view.
    /// </summary>
    public class ViewFileDocument : ContentPage
    {
        public ViewFileDocument(string filePath)
        {
            BindingContext = new ViewFileViewModel { File = filePath };
            Title = Path.GetFileName(filePath);
            Content = new WebView { Source = new UrlWebViewSource { Url = filePath } };
        }
    }
}
