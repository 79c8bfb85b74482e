/*
 * Extends the platform check box with three string bindable properties, DefaultText, CheckedText
 * and UncheckedText, each defaulting to null. The class only stores these values through GetValue
 * and SetValue, so they can be set from XAML, styles or bindings; it adds no behaviour of its own.
 */
using Xamarin.Forms;

namespace ConclaveApp.CustomRenderers
{
    /// <summary>
    /// Because this class shares the name CheckBox, the base type is fully qualified; inside this
    /// namespace the bare name means this class. With no access modifier it is internal.
    /// </summary>
    class CheckBox : Xamarin.Forms.CheckBox
    {

        public static readonly BindableProperty DefaultTextProperty =
      BindableProperty.Create(propertyName: "DefaultText",
                              returnType: typeof(string),
                              declaringType: typeof(CheckBox),
                              defaultValue: default(string));

        public string DefaultText
        {
            get { return (string)GetValue(DefaultTextProperty); }
            set { SetValue(DefaultTextProperty, value); }
        }



        public static readonly BindableProperty CheckedTextProperty =
       BindableProperty.Create(propertyName: "CheckedText",
                               returnType: typeof(string),
                               declaringType: typeof(CheckBox),
                               defaultValue: default(string));

        public string CheckedText
        {
            get { return (string)GetValue(CheckedTextProperty); }
            set { SetValue(CheckedTextProperty, value); }
        }


        public static readonly BindableProperty UncheckedTextProperty =
         BindableProperty.Create(propertyName: "UncheckedText",
                                 returnType: typeof(string),
                                 declaringType: typeof(CheckBox),
                                 defaultValue: default(string));

        public string UncheckedText
        {
            get { return (string)GetValue(UncheckedTextProperty); }
            set { SetValue(UncheckedTextProperty, value); }
        }
    }
}
