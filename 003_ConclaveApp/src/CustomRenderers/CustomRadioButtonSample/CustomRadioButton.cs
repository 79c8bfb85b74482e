/*
 * Bindable radio button view whose checked state, label and text colour live in bindable
 * properties. A CheckedChanged event is raised when Checked changes through its CLR setter. Id is
 * a plain property and is not bindable.
 */
using ConclaveApp.CustomRenderers.CustomRadioButtonSample.Extensions;
using ConclaveApp.CustomRenderers.CustomRadioButtonSample.Helper;
using System;
using Xamarin.Forms;

namespace ConclaveApp.CustomRenderers.CustomRadioButtonSample
{
    public class CustomRadioButton : View
    {
        public static readonly BindableProperty CheckedProperty = BindableProperty.Create("Checked", typeof(bool), typeof(CustomRadioButton), false);
        public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(CustomRadioButton), string.Empty);
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create("TextColor", typeof(Color), typeof(CustomRadioButton), Color.Black);

        public event EventHandler<EventArgs<bool>> CheckedChanged;

        public bool Checked
        {
            get
            {
                return this.GetValue<bool>(CheckedProperty);
            }

            // The event fires before SetValue, so handlers receive the new value but reading
            // Checked inside them still returns the old one. Assigning the current value raises
            // nothing. Setting CheckedProperty directly skips the event, because that property has
            // no change callback.
            set
            {
                if (value != Checked)
                {
                    CheckedChanged?.Invoke(this, value);

                    this.SetValue(CheckedProperty, value);
                }
            }
        }

        public string Text
        {
            get
            {
                return this.GetValue<string>(TextProperty);
            }

            set
            {
                this.SetValue(TextProperty, value);
            }
        }

        public Color TextColor
        {
            get
            {
                return this.GetValue<Color>(TextColorProperty);
            }

            set
            {
                this.SetValue(TextColorProperty, value);
            }
        }

        public int Id { get; set; }
    }
}
