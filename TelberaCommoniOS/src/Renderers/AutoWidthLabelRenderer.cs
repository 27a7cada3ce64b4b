/*
 * Gives AutoWidthLabel the standard label rendering; the override calls the base and makes no
 * changes of its own to the native view.
 */
using Telbera.Common.iOS.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.iOS;
using Telbera.Common.Controls;

[assembly: ExportRenderer(typeof(AutoWidthLabel), typeof(AutoWidthLabelRenderer))]
namespace Telbera.Common.iOS.Renderers
{
    /// <summary>
    /// Registers AutoWidthLabel with the standard label renderer behaviour.
    /// </summary>
    public class AutoWidthLabelRenderer : LabelRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            // The base creates or updates the native label, so Control can be read only after this
            // call.
            base.OnElementChanged(e);

            if (Control == null)
                return;
        }
    }
}
