/*
 * Bindable radio-style view holding a checked state, a label text defaulting to empty and a text
 * colour defaulting to black. Setting Checked through its property raises CheckedChanged with the
 * new value, but only when the value differs.
 */
using System;
using Xamarin.Forms;

namespace ConclaveApp.CustomRenderers
{
    public class CustomRadio : View
    {
        public static readonly BindableProperty CheckedProperty = BindableProperty.Create(
            "Checked", typeof(bool), typeof(CustomRadio), default(bool));
        
        public static readonly BindableProperty TextProperty = BindableProperty.Create(
            "Text", typeof(string), typeof(CustomRadio), string.Empty);
        
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(
            "TextColor", typeof(Color), typeof(CustomRadio), Color.Black);
        
        public event EventHandler<bool> CheckedChanged;
        
        public bool Checked
        {
            get { return (bool)GetValue(CheckedProperty); }
            // Bindings and styles call SetValue directly and skip this setter, so changes made
            // that way raise no CheckedChanged.
            set { if (Checked != value) { SetValue(CheckedProperty, value); CheckedChanged?.Invoke(this, value); } }
        }
        
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
        
        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }
    }
}
