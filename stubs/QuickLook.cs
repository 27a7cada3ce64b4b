// Stand-in for Xamarin.iOS QuickLook: preview items and the preview controller with its data source.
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
	/// <summary>
	/// Always item 0 here; QuickLook returns the item currently shown.
	/// </summary>
	public IQLPreviewItem CurrentPreviewItem => DataSource?.GetPreviewItem(this, 0);
}
