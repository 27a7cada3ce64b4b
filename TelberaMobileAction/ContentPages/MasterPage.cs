using Xamarin.Forms;

namespace Telbera.MobileAction.ContentPages
{
    /// <summary>
    /// The app's main page: shows the named page and opens the files FileService sends it.
    /// </summary>
    public class MasterPage : ContentPage
    {
        private const string HomePageName = "Home";

        public MasterPage() : this(HomePageName)
        {
        }

        public MasterPage(string pageName)
        {
            PageName = pageName;
            Title = pageName;
            Content = new Label
            {
                Text = pageName,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };

            // FileService.Open sends the file path under an empty message name with sender type object.
            MessagingCenter.Subscribe<object, string>(this, "", (sender, filePath) => ShowFile(filePath));
        }

        public string PageName { get; }

        private void ShowFile(string filePath)
        {
            // A replaced main page stays subscribed until it is collected: only the page on screen opens the file.
            if (Application.Current != null && Application.Current.MainPage != this)
            {
                return;
            }

            Navigation.PushModalAsync(new ViewFileDocument(filePath));
        }
    }
}
