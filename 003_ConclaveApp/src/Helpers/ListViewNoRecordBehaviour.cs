/*
 * Provides an attached property that, when set on a ListView, adds a data trigger showing a footer
 * message while the list's ItemsSource is null. The footer is removed once ItemsSource is set. The
 * property value becomes the footer text. AddFooterTrigger builds the footer through a shared
 * helper, and RemoveFooterTrigger clears it.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ConclaveApp.Helpers
{
    public static class ListViewNoRecordBehaviour
    {
        public static readonly BindableProperty AttachBehaviorProperty = BindableProperty.CreateAttached("AttachBehavior", typeof(string), typeof(ListViewNoRecordBehaviour), string.Empty, BindingMode.OneWay, null, OnAttachBehaviorChanged);


        public static string GetAttachBehavior(BindableObject view)
        {
            return (string)view.GetValue(AttachBehaviorProperty);
        }

        /// <summary>
        /// Targets that are not a ListView are ignored; for a ListView, each change of the value
        /// adds a new trigger.
        /// </summary>
        private static void OnAttachBehaviorChanged(BindableObject view, object oldValue, object newValue)
        {
            var listView = view as ListView;
            if (listView == null)
            {
                return;
            }

            AttachTrigger(listView, "NoRecord",newValue as string);
        }


        public static void SetAttachBehavior(BindableObject view, string value)
        {
            view.SetValue(AttachBehaviorProperty, value);
        }

        /// <summary>
        /// The caller always passes both arguments, so the footer text is the attached property's
        /// new value and the defaults do not apply from here.
        /// </summary>
        static void AttachTrigger(this ListView listView, string source= "NoRecord",string message= "No Records Found")
        {
            var trigger = new DataTrigger(typeof(ListView))
            {
                Binding = new Binding { Source = listView, Path = "ItemsSource" },
                Value = null
            };

            // Keeps the list visible while it has no source so the footer can be seen.
            trigger.Setters.Add(new Setter { Property = ListView.IsVisibleProperty, Value = true });
            trigger.EnterActions.Add(new AddFooterTrigger(source, message));
            trigger.ExitActions.Add(new RemoveFooterTrigger());
            listView.Triggers.Add(trigger);
        }
    }

    public class AddFooterTrigger : TriggerAction<ListView>
    {
        private readonly string Source;
        private readonly string Text;

        public AddFooterTrigger(string Source = "",string Text="")
        {
            this.Source = Source;
            this.Text = Text;
        }

        protected override void Invoke(ListView sender)
        {
            // The footer is built from the Source and Text captured when the trigger was created.
            GeneralMethods.CreateHeaderOrFooterStack(sender, Source, Text, true);
        }
    }
    public class RemoveFooterTrigger : TriggerAction<Xamarin.Forms.ListView>
    {
        protected override void Invoke(ListView sender)
        {
            if (sender == null)
                return;
            // Clearing the footer is the exit action, taken when ItemsSource stops being null.
            sender.Footer = null;
        }
    }
}
