namespace Telbera.Common.Interfaces
{
    /// <summary>
    /// Records a named analytics event.
    /// </summary>
    public interface ITracker
    {
        void Track(string eventName);
    }
}
