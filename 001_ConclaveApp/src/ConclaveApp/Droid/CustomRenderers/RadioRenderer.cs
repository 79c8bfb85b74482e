/*
 * Renders a CustomRadio as a native radio button and keeps its checked state in step in both
 * directions. Native CheckedChange writes Element.Checked, and the element's CheckedChanged writes
 * Control.Checked. The echo stops because Android raises CheckedChange only when the state
 * actually changes. When the element is removed, both handlers are detached.
 */
using Android.Content;
using ARadio = Android.Widget.RadioButton;
using Android.Widget;
using ConclaveApp.CustomRenderers;
using ConclaveApp.Droid.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(CustomRadio), typeof(RadioRenderer))]
namespace ConclaveApp.Droid.CustomRenderers
{
    class RadioRenderer : ViewRenderer<CustomRadio, ARadio>
    {
        public RadioRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<CustomRadio> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement != null)
            {
                if (Control == null)
                {
                    var radioButton = new ARadio(Context);

                    SetNativeControl(radioButton);
                }

                Control.Text = e.NewElement.Text;
                Control.Checked = e.NewElement.Checked;
                // A renderer given a new element drops the old element's handlers first.
                if (e.OldElement != null)
                    e.OldElement.CheckedChanged -= Element_CheckedChanged;
                // Removing the handler before adding it keeps exactly one native handler, even
                // when OnElementChanged runs again for the same control.
                Control.CheckedChange -= Control_CheckedChange;
                Control.CheckedChange += Control_CheckedChange;
                Element.CheckedChanged += Element_CheckedChanged;
            }
            else
            {
                // The handlers are attached only alongside a created control, so with no control
                // there is nothing to detach.
                if (e.OldElement != null && Control != null)
                {
                    Control.CheckedChange -= Control_CheckedChange;
                    e.OldElement.CheckedChanged -= Element_CheckedChanged;
                }

            }

        }

        private void Element_CheckedChanged(object sender, bool e)
        {
            // The event's bool argument is copied straight onto the native control.
            Control.Checked = e;
        }

        private void Control_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            // The native state from a tap is pushed to the element, whose own change event then
            // reaches Element_CheckedChanged.
            Element.Checked = e.IsChecked;
        }
    }
}
