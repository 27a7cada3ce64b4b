/*
 * Contract for reading the system culture and applying a chosen culture.
 */
using System.Globalization;

namespace Telbera.Common.DependencyService
{
    public interface ILocaleService
    {
        CultureInfo SystemCulture { get; }

        void SetCultureInfo(CultureInfo culture);
    }
}
