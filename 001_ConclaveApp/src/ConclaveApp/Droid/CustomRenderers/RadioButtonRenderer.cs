/*
 * Renders a CustomRadioButton as a native Android radio button on a white rounded background and
 * keeps its checked state and text in step with the element. The native control is built only
 * once. Each new element copies its text, checked state and text colour onto it and is then
 * subscribed for property changes, while the old element is unsubscribed. User taps flow back
 * through CheckedChange to Element.Checked, and element changes flow out through
 * ElementOnPropertyChanged.
 */
using Android.Content;
using System.ComponentModel;
using ConclaveApp.CustomRenderers;
using ConclaveApp.CustomRenderers.CustomRadioButtonSample;
using ConclaveApp.Droid.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Widget;
using ARadio = Android.Widget.RadioButton;
using Android.Graphics.Drawables;


[assembly: ExportRenderer(typeof(CustomRadioButton), typeof(RadioButtonRenderer))]
namespace ConclaveApp.Droid.CustomRenderers
{
    /// <summary>
    /// The android radio button renderer.
    /// </summary>
    public class RadioButtonRenderer : ViewRenderer<CustomRadioButton, ARadio>
    {
        public RadioButtonRenderer(Context context) : base(context)
        {
        }

        /// <summary>
        /// Called when the underlying element is changed
        /// </summary>
        /// <param name="e">The <see cref="T:Xamarin.Forms.Platform.Android.ElementChangedEventArgs`1" /> instance containing the event data.</param>
        protected override void OnElementChanged(ElementChangedEventArgs<CustomRadioButton> e)
        {
            base.OnElementChanged(e);

            if (e.OldElement != null)
            {
                e.OldElement.PropertyChanged -= ElementOnPropertyChanged;
            }

            if (Control == null)
            {
                var radioButton = new ARadio(Context);
                radioButton.CheckedChange += this.radButton_CheckedChange;

                GradientDrawable shape = new GradientDrawable();
                // The stroke width of 3 and the corner radius of 50 are in pixels. Fill and stroke
                // are both white, so the border blends into the background.
                shape.SetStroke(3, Xamarin.Forms.Color.White.ToAndroid());
                shape.SetCornerRadius(50);
                shape.SetColor(Xamarin.Forms.Color.White.ToAndroid());
                radioButton.SetBackground(shape);

                SetNativeControl(radioButton);
            }

            // With no new element there is nothing to copy or subscribe to, and the old element
            // was already unsubscribed above.
            if (e.NewElement == null)
                return;
            Control.Text = e.NewElement.Text;
            Control.Checked = e.NewElement.Checked;
            Control.SetTextColor(e.NewElement.TextColor.ToAndroid());
            this.Element.PropertyChanged += ElementOnPropertyChanged;


        }


        private void radButton_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            // A user tap writes the new state back to the element, which then raises the Checked
            // change handled below.
            this.Element.Checked = e.IsChecked;
        }

        /// <summary>
        /// On the properties changed.
        /// </summary>
        /// <param name="sender">The changed Control</param>
        /// <param name="e">The event data</param>
        private void ElementOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only Checked and Text are mirrored here; the text colour is read only when an
            // element is attached.
            switch (e.PropertyName)
            {
                case "Checked":
                    Control.Checked = this.Element.Checked;
                    break;

                case "Text":
                    Control.Text = this.Element.Text;
                    break;
            }
        }
    }
}
