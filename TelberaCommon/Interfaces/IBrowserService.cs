/*
 * Contract for opening a URL string in a browser.
 */
namespace Telbera.Common.Interfaces
{
    public interface IBrowserService
    {
        void OpenBrowser(string url);
    }
}
