/*
 * Reads the device locale as a .NET culture and sets the culture of the calling thread.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Threading;
using Telbera.Common.DependencyService;
using Telbera.Common.iOS.DependencyService;
using Foundation;
using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(LocaleService))]
namespace Telbera.Common.iOS.DependencyService
{
    public class LocaleService : ILocaleService
    {
        public CultureInfo SystemCulture
        {
            // NSLocale uses underscores and CultureInfo hyphens: "en_US" becomes "en-US".
            get { return new CultureInfo(NSLocale.CurrentLocale.LocaleIdentifier.Replace("_", "-")); }
        }

        public void SetCultureInfo(CultureInfo culture)
        {
            // Only the current thread changes; other threads keep their cultures.
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
        }
    }
}
