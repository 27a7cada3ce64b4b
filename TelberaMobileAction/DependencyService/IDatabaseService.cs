/*
 * Declares an interface with no members.
 */
namespace Telbera.MobileAction.DependencyService
{
    public interface IDatabaseService
    {
    }
}
