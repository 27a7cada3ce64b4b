/*
 * Contract with a single ClearADFS operation that takes and returns nothing.
 */
namespace Telbera.MobileAction.DependencyService
{
    public interface IAdalAuthenticator
    {
        void ClearADFS();
    }
}
