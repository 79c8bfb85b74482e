/*
 * Builds a placeholder-capable editor from a CustomEditor and a Label in the grid's same default
 * cell, with the label added second so it sits above the editor. Text, MaxLength, MaxHeight and
 * the style setters forward straight to these children, so InitializeComponent must have run
 * before any of them is used. Focus and text events keep the label visible only while the editor
 * is empty and unfocused.
 */
using Xamarin.Forms;

namespace ConclaveApp.CustomRenderers
{
    public class CustomEditorGrid : Grid
    {
        public static readonly BindableProperty MaxWidthProperty =
            BindableProperty.Create(propertyName: "MaxWidth",
                            returnType: typeof(double),
                            declaringType: typeof(CustomEditor),
                            defaultValue: 350.0,
                            defaultBindingMode: BindingMode.OneWayToSource);

        public CustomEditor editor;

        public string Text
        {
            get { return editor.Text; }
            set { editor.Text = value; }
        }


        public int MaxLength
        {
            get { return editor.MaxLength; }
            set { editor.MaxLength = value; }
        }

        public double MaxHeight
        {
            get { return editor.MaxHeight; }
            set { editor.MaxHeight = value; }
        }

        public double MaxWidth
        {
            get { return (double)GetValue(MaxWidthProperty); }
            // Only this setter forwards to the editor; a value applied by a binding or style goes
            // through SetValue and reaches only the grid's own property.
            set { SetValue(MaxWidthProperty, value); editor.MaxWidth = value; }
        }

        public static readonly BindableProperty EditorPlaceHolderProperty =
            BindableProperty.Create("EditorPlaceHolder", typeof(string), typeof(CustomEditorGrid), null,
                BindingMode.TwoWay, propertyChanged: EditorPlaceHolderPropertyChanged);

        Label PlaceHolderLabel { get; set; }

        public Style EditorStyle
        {
            set { editor.Style = value; }
        }
        public Style PlaceHolderLabelStyle
        {
            set { PlaceHolderLabel.Style = value; }
        }

        private static void EditorPlaceHolderPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (CustomEditorGrid)bindable;

            // The label exists from the constructor on, so a placeholder set in XAML or by binding
            // lands on it; a null value clears its text.
            control.PlaceHolderLabel.Text = newValue?.ToString();
        }

        public string EditorPlaceHolder
        {
            get { return (string)GetValue(EditorPlaceHolderProperty); }
            set { SetValue(EditorPlaceHolderProperty, value); }
        }

        public CustomEditorGrid()
        {
            InitializeComponent();
        }

        public void InitializeComponent()
        {
            editor = new CustomEditor
            {
                AutoSize = EditorAutoSizeOption.TextChanges,
                Keyboard = Keyboard.Chat,
            };

            PlaceHolderLabel = new Label();


            Children.Add(editor);
            Children.Add(PlaceHolderLabel);
            PlaceHolderLabel.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => editor.Focus()) });
            editor.Unfocused += (s, e) => { PlaceHolderLabel.IsVisible = string.IsNullOrEmpty(editor.Text); };
            editor.TextChanged += (s, e) => { PlaceHolderLabel.IsVisible = string.IsNullOrEmpty(editor.Text) && !editor.IsFocused; };

            editor.Focused += (sender, e) =>
            {
                PlaceHolderLabel.IsVisible = false;
            };
        }
    }
}
