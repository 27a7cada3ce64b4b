namespace Telbera.Common.DependencyService
{
    /// <summary>
    /// Marker service for platform image helpers; it declares no members.
    /// </summary>
    public interface IImageService
    {
    }
}
