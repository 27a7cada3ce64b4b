/*
 * Contract for an asynchronous device registration call that returns no value.
 */
using System.Threading.Tasks;

namespace Telbera.MobileAction.DependencyService
{
    public interface INotificationRegistrationService
    {
        Task RegisterDevice();
    }
}
