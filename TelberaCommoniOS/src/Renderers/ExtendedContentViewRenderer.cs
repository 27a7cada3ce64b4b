/*
 * Registers ExtendedContentView with a renderer whose two overrides only call the base, so drawing
 * and property changes behave as in VisualElementRenderer.
 */
using System.ComponentModel;
using Telbera.Common.Controls;
using Telbera.Common.iOS.Renderers;
using CoreGraphics;
using UIKit;
using Xamarin.Forms;
using Xamarin.Forms.Platform.iOS;

[assembly: ExportRenderer(typeof(ExtendedContentView), typeof(ExtendedContentViewRenderer))]
namespace Telbera.Common.iOS.Renderers
{
	public class ExtendedContentViewRenderer : VisualElementRenderer<ContentView>
	{
		public override void Draw (CGRect rect)
		{
			base.Draw (rect);
		}

        protected override void OnElementPropertyChanged (object sender, PropertyChangedEventArgs e)
		{
			base.OnElementPropertyChanged (sender, e);
		}
	}
}
