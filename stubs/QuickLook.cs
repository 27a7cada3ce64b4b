// Stand-in for Xamarin.iOS QuickLook: preview items and the preview controller that reads them from its data source.
using Foundation;
using UIKit;

namespace QuickLook;

public interface IQLPreviewItem
{
    NSUrl ItemUrl { get; }
    string ItemTitle { get; }
}

public abstract class QLPreviewItem : NSObject, IQLPreviewItem
{
    public virtual string ItemTitle => null;
    public virtual NSUrl ItemUrl => null;
}

public abstract class QLPreviewControllerDataSource : NSObject
{
    public abstract nint PreviewItemCount(QLPreviewController controller);
    public abstract IQLPreviewItem GetPreviewItem(QLPreviewController controller, nint index);
}

public class QLPreviewController : UIViewController
{
    public QLPreviewControllerDataSource DataSource { get; set; }
    public nint CurrentPreviewItemIndex { get; set; }

    public IQLPreviewItem CurrentPreviewItem =>
        DataSource != null && CurrentPreviewItemIndex < DataSource.PreviewItemCount(this) ? DataSource.GetPreviewItem(this, CurrentPreviewItemIndex) : null;

    public void ReloadData()
    {
    }
}
