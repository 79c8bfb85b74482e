/*
 * Shows a label's text on Android with its HTML markup rendered as formatting. When the renderer
 * gets its element, and again each time the Text property changes, the text is parsed with
 * Html.FromHtml and set on the native TextView as a spannable buffer. Both steps run after the
 * base renderer has done its own work.
 */
using Android.Content;
using Android.Text;
using Android.Widget;
using ConclaveApp.CustomRenderers;
using ConclaveApp.Droid.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(HTMLFormatLabel), typeof(HTMLFormatLabelRenderer))]
namespace ConclaveApp.Droid.CustomRenderers
{
    class HTMLFormatLabelRenderer : global::Xamarin.Forms.Platform.Android.LabelRenderer
    {
        public HTMLFormatLabelRenderer(Context context) : base(context)
        {
        }
        protected override void OnElementChanged(global::Xamarin.Forms.Platform.Android.ElementChangedEventArgs<global::Xamarin.Forms.Label> e)
        {
            base.OnElementChanged(e);

            var label = (HTMLFormatLabel)Element;
            if (label == null)
                return;
            if (Control != null)
            {
                // A null text is parsed as an empty string, so the view is cleared instead of
                // failing.
                Control.SetText(Android.Text.Html.FromHtml(label.Text ?? string.Empty), TextView.BufferType.Spannable);
            }
        }

        // A text set or bound after the label was shown is formatted too.
        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            // This runs after the base call, so the parsed text replaces the plain text the base
            // renderer sets.
            if (e.PropertyName == Label.TextProperty.PropertyName && Control != null)
                Control.SetText(Android.Text.Html.FromHtml(Element.Text ?? string.Empty), TextView.BufferType.Spannable);
        }
    }
}
