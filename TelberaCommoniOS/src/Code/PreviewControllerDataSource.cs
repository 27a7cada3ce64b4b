/*
 * Supplies a Quick Look preview controller with exactly one item: the count is always one, and
 * every index returns the item passed to the constructor.
 */
using QuickLook;

namespace Telbera.Common.iOS.Code
{
    /// <summary>
    /// Keeps one preview item for a Quick Look controller.
    /// </summary>
    public class PreviewControllerDataSource : QLPreviewControllerDataSource
    {
        readonly QLPreviewItem _item;

        public PreviewControllerDataSource(QLPreviewItem item)
        {
            _item = item;
        }

        public override nint PreviewItemCount(QLPreviewController controller)
        {
            return 1;
        }

        public override IQLPreviewItem GetPreviewItem(QLPreviewController controller, nint index)
        {
            // The index is ignored because only one item exists.
            return _item;
        }
    }
}
