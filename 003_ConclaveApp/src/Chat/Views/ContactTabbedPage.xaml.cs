/*
 * A tabbed contact picker with two ContactListPage tabs, "All" and "Near By", which also builds a
 * strip showing the chosen contacts. The constructor passes itself to each tab only in group mode;
 * otherwise the tabs get null. GetSelectedContactsView creates the shared item template and the
 * SelectedContacts collection on first use and binds a horizontal list to that collection. A
 * divider under the strip is shown only while the collection has items. Tapping a chip passes its
 * contact to GeneralMethods.AddOrRemoveItem and flips its IsSelected flag.
 */
using ConclaveApp.Chat.Models;
using ConclaveApp.Chat.Views.CustomCells;
using ConclaveApp.CustomRenderers;
using ConclaveApp.Helpers;
using ConclaveApp.Interfaces;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ConclaveApp.Chat.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactTabbedPage : BaseTabbedPage
    {
        /// <summary>
        /// Null until GetSelectedContactsView first runs, then keyed by ContactId.
        /// </summary>
        internal ObservableCollectionWithHash<ContactDetailModel> SelectedContacts; //used to show in list
        private DataTemplate template;

        public ContactTabbedPage(bool IsGroupView = false)
        {
            InitializeComponent();

            // Stays null when choosing a single contact, so the tabs get no page reference in that
            // mode.
            ContactTabbedPage groupPage = null;
            if (IsGroupView)
            {
                Title = "Add participants";
                groupPage = this;
            }
            else
                Title = "Select contact";
            Children.Add(new ContactListPage("All", "", "", "", groupPage));
            Children.Add(new ContactListPage("Near By", "", "", "", groupPage));
        }

        public Xamarin.Forms.View GetSelectedContactsView()
        {
            if (template == null)
                template = new DataTemplate(typeof(CircleImage));

            if (SelectedContacts == null)
                SelectedContacts = new ObservableCollectionWithHash<ContactDetailModel>((item) => item.ContactId);

            HorizontalListViewNew horizontalListView = new HorizontalListViewNew()
            {
                ItemTemplate = template,
                ItemsSource = SelectedContacts
            };

            // The divider starts hidden when nothing is selected, and the handler below keeps it
            // in step with the collection.
            BoxView boxview = new BoxView() { BackgroundColor = (Color)App.Current.Resources["lightgray"], HeightRequest = 1, IsVisible = SelectedContacts.Any() };
            horizontalListView.ChildAdded += HorizontalListView_ChildAdded;
            horizontalListView.ItemSelected += HorizontalListView_SelectedItemChanged;
            SelectedContacts.CollectionChanged += horizontalListView.HorizontalListView_CollectionChanged;
            SelectedContacts.CollectionChanged += (s, e) =>
            {
                boxview.IsVisible = SelectedContacts.Any();
            };
            StackLayout stackLayout = new StackLayout();
            stackLayout.Children.Add(horizontalListView);
            stackLayout.Children.Add(boxview);
            return stackLayout;
        }

        private void HorizontalListView_ChildAdded(object sender, ElementEventArgs e)
        {
            var view = e.Element as View;
            // Each new chip starts at zero scale, so the animation queued on the main thread grows
            // it to full size after it scrolls into view.
            view.Scale = 0;
            Device.BeginInvokeOnMainThread(() =>
            {
                (sender as ScrollView)?.ScrollToAsync(view, ScrollToPosition.Start, true);
                view.ScaleTo(1, 400, Easing.SpringOut);
            });
        }

        private void HorizontalListView_SelectedItemChanged(object sender, SelectedItemChangedEventArgs e)
        {
            var selectedItem = e.SelectedItem as ContactDetailModel;
            // Covers a cleared selection or an item that is not a ContactDetailModel.
            if (selectedItem == null)
                return;

            GeneralMethods.AddOrRemoveItem(SelectedContacts, selectedItem);
            selectedItem.IsSelected = !selectedItem.IsSelected;
        }

        private void Animate(ScrollView scrollView, View view)
        {
            // Scales the whole page, not the passed view, from zero to full over 600 ms while
            // scrolling to the view.
            this.Scale = 0;
            scrollView.ScrollToAsync(view, ScrollToPosition.Start, true);
            this.ScaleTo(1, 600, Easing.SpringOut);
        }

    }
}
