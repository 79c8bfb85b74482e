/*
 * Wraps a platform check box and a label, with the bindable Checked as the single source of state.
 * Changes from the box itself and taps on the label both write Checked. OnCheckedChanged then
 * pushes the value back to the box, refreshes the caption and raises CheckedChanged. The loop ends
 * because a bindable property's propertyChanged fires only when the value actually differs. Each
 * text property only refreshes the caption.
 */
using ConclaveApp.CustomRenderers.CustomRadioButtonSample.Helper;
using System;
using Xamarin.Forms;

namespace ConclaveApp.CustomRenderers.CustomCheckBox
{
    /// <summary>
    /// A check box with a caption: the caption is CheckedText or UncheckedText by state, falling
    /// back to DefaultText. Checked binds two-way; every change raises CheckedChanged with the new
    /// value.
    /// </summary>
    public class CheckBox : ContentView
    {
        /// <summary>
        /// Two-way by default, so a bound source follows taps without an explicit binding mode.
        /// </summary>
        public static readonly BindableProperty CheckedProperty =
            BindableProperty.Create(nameof(Checked), typeof(bool), typeof(CheckBox), false, BindingMode.TwoWay, propertyChanged: OnCheckedChanged);

        public static readonly BindableProperty DefaultTextProperty =
            BindableProperty.Create(nameof(DefaultText), typeof(string), typeof(CheckBox), default(string), propertyChanged: OnTextChanged);

        public static readonly BindableProperty CheckedTextProperty =
            BindableProperty.Create(nameof(CheckedText), typeof(string), typeof(CheckBox), default(string), propertyChanged: OnTextChanged);

        public static readonly BindableProperty UncheckedTextProperty =
            BindableProperty.Create(nameof(UncheckedText), typeof(string), typeof(CheckBox), default(string), propertyChanged: OnTextChanged);

        /// <summary>
        /// The colour is passed straight to the caption label and does not affect the box.
        /// </summary>
        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(CheckBox), Color.Default, propertyChanged: (b, o, n) => ((CheckBox)b).caption.TextColor = (Color)n);

        public event EventHandler<EventArgs<bool>> CheckedChanged;

        readonly Xamarin.Forms.CheckBox box;
        readonly Label caption;

        public CheckBox()
        {
            box = new Xamarin.Forms.CheckBox { VerticalOptions = LayoutOptions.Center };
            caption = new Label { VerticalOptions = LayoutOptions.Center };
            // Keeps Checked in step when the user taps the box itself.
            box.CheckedChanged += (s, e) => Checked = e.Value;
            var tap = new TapGestureRecognizer();
            // A tap on the caption toggles the state as well.
            tap.Tapped += (s, e) => Checked = !Checked;
            caption.GestureRecognizers.Add(tap);
            Content = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { box, caption } };
        }

        public bool Checked
        {
            get => (bool)GetValue(CheckedProperty);
            set => SetValue(CheckedProperty, value);
        }

        public string DefaultText
        {
            get => (string)GetValue(DefaultTextProperty);
            set => SetValue(DefaultTextProperty, value);
        }

        public string CheckedText
        {
            get => (string)GetValue(CheckedTextProperty);
            set => SetValue(CheckedTextProperty, value);
        }

        public string UncheckedText
        {
            get => (string)GetValue(UncheckedTextProperty);
            set => SetValue(UncheckedTextProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        static void OnCheckedChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var checkBox = (CheckBox)bindable;
            // When the change came from the box, it already holds this value, so no further change
            // follows.
            checkBox.box.IsChecked = (bool)newValue;
            checkBox.UpdateCaption();
            // Raised alike for changes from the box, the caption, bindings and code.
            checkBox.CheckedChanged?.Invoke(checkBox, new EventArgs<bool>((bool)newValue));
        }

        static void OnTextChanged(BindableObject bindable, object oldValue, object newValue) => ((CheckBox)bindable).UpdateCaption();

        void UpdateCaption()
        {
            // A null text falls back to DefaultText: with Checked true and CheckedText null,
            // DefaultText shows, while an empty CheckedText shows as empty.
            caption.Text = (Checked ? CheckedText : UncheckedText) ?? DefaultText;
        }
    }
}
