/*
 * Ties an attached property to a Label behavior: setting it true adds an instance and setting it
 * false removes every instance. Each instance watches Text and FormattedText and changes IsVisible
 * through Apply. It records only whether it did the hiding itself, so it never shows a label it
 * found already hidden.
 */
using Xamarin.Forms;

namespace ConclaveApp.Helpers.ExtraHelpers
{
    /// <summary>
    /// Attached to a Label (AttachBehavior="True", usually from a style) it hides the label while
    /// its text is empty and shows it again when text arrives. A label it did not hide keeps the
    /// visibility its own binding gives.
    /// </summary>
    public class LabelIsVisibleBehavior : Behavior<Label>
    {
        /// <summary>
        /// Defaults to false, so a label is untouched until it is set to true; the callback runs
        /// when the value changes.
        /// </summary>
        public static readonly BindableProperty AttachBehaviorProperty =
            BindableProperty.CreateAttached("AttachBehavior", typeof(bool), typeof(LabelIsVisibleBehavior), false, propertyChanged: OnAttachBehaviorChanged);

        public static bool GetAttachBehavior(BindableObject view) => (bool)view.GetValue(AttachBehaviorProperty);

        public static void SetAttachBehavior(BindableObject view, bool value) => view.SetValue(AttachBehaviorProperty, value);

        static void OnAttachBehaviorChanged(BindableObject view, object oldValue, object newValue)
        {
            // Set on anything but a Label, the value is stored but does nothing.
            if (!(view is Label label))
                return;
            if ((bool)newValue)
            {
                label.Behaviors.Add(new LabelIsVisibleBehavior());
            }
            else
            {
                // Walks backward so RemoveAt does not shift indexes still to be checked, and every
                // instance is removed, not just the first.
                for (int i = label.Behaviors.Count - 1; i >= 0; i--)
                {
                    if (label.Behaviors[i] is LabelIsVisibleBehavior)
                        label.Behaviors.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Kept per instance; OnAttachBehaviorChanged makes a new instance for each label.
        /// </summary>
        bool hiddenByBehavior;

        protected override void OnAttachedTo(Label label)
        {
            base.OnAttachedTo(label);
            // Applied at once so a label that starts out empty is hidden before any text change.
            label.PropertyChanged += Label_PropertyChanged;
            Apply(label);
        }

        protected override void OnDetachingFrom(Label label)
        {
            label.PropertyChanged -= Label_PropertyChanged;
            // Unhooked so a removed behavior stops changing the label.
            base.OnDetachingFrom(label);
        }

        void Label_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == Label.TextProperty.PropertyName || e.PropertyName == Label.FormattedTextProperty.PropertyName)
                Apply((Label)sender);
        }

        void Apply(Label label)
        {
            // Empty only when Text is null or blank and there is no FormattedText; a FormattedText
            // without spans still counts as content.
            bool empty = string.IsNullOrWhiteSpace(label.Text) && label.FormattedText == null;
            if (empty && label.IsVisible)
            {
                // Example: empty text on a visible label hides it and sets the flag, so text "Hi"
                // arriving later shows it again; an empty label that was already hidden leaves the
                // flag false and stays hidden.
                hiddenByBehavior = true;
                label.IsVisible = false;
            }
            else if (!empty && hiddenByBehavior)
            {
                hiddenByBehavior = false;
                label.IsVisible = true;
            }
        }
    }
}
