/*
 * Android renderer for Xamarin.Forms ListView that turns off the native list's vertical scroll bar
 * once it exists.
 */
using TemplateApp.iOS.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Views;
using Android.OS;
using Android.Content;
using Android.Runtime;
using Xamarin.Forms.Internals;
using Android.Text;
using Android.Widget;
using static Android.Widget.TextView;
using Refractored.XamForms.PullToRefresh.Droid;
using ConclaveApp.Helpers;

namespace TemplateApp.iOS.CustomRenderers
{
    internal class ScrollBarHiddenListViewRenderer : ListViewRenderer
    {
        public ScrollBarHiddenListViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.ListView> e)
        {
            base.OnElementChanged(e);
            // Control can be null, for example when the element is removed, so it is checked
            // before the scroll bar is changed.
            if(Control != null)
            {
                Control.VerticalScrollBarEnabled = false;
            }
        }
    }
}
