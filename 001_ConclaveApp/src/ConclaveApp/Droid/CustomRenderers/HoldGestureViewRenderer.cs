/*
 * Forwards native taps and long presses on a view to the HoldGestureView's own callbacks. The
 * handlers are added when the renderer gets its first element and removed when its element is set
 * to null. A renderer that moves between elements therefore keeps a single subscription.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using ConclaveApp.CustomRenderers;
using ConclaveApp.Droid.CustomRenderers;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(HoldGestureView), typeof(HoldGestureViewRenderer))]
namespace ConclaveApp.Droid.CustomRenderers
{
    public class HoldGestureViewRenderer : ViewRenderer<Xamarin.Forms.View, Android.Views.View>
    {
        public HoldGestureViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.View> e)
        {
            base.OnElementChanged(e);

            if (e.OldElement == null)
            {
                LongClick += LongClicked;
                Click += ItemClicked;
            }
            if (e.NewElement == null)
            {
                LongClick -= LongClicked;
                Click -= ItemClicked;
            }
        }

        /// <summary>
        /// The element is read when the event fires, so the callback reached is the one on
        /// whichever element the renderer holds at that moment.
        /// </summary>
        private void LongClicked(object sender, Android.Views.View.LongClickEventArgs longClick)
        {
            (Element as HoldGestureView).LongClickedFunc();
        }

        private void ItemClicked(object sender, System.EventArgs eventArgs)
        {
            (Element as HoldGestureView).ItemTappedFunc();
        }
    }
}
