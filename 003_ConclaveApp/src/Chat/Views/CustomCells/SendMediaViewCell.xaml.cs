/*
 * A sent-media list cell: a tap selects its bound item in the parent ListView, and a long press
 * passes that item to the ConversationPage at the top of the detail navigation stack.
 */
using ConclaveApp.CustomRenderers;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ConclaveApp.Chat.Views.CustomCells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SendMediaViewCell : ViewCell
    {
        public SendMediaViewCell()
        {
            InitializeComponent();
        }

        private void HoldGestureView_LongClicked(object sender, SelectedItemChangedEventArgs e)
        {
            ToggleSelection();
        }

        private void HoldGestureView_ItemTapped(object sender, SelectedItemChangedEventArgs e)
        {
            var listView = Parent as ListView;
            if (listView != null)
            {
                listView.SelectedItem = BindingContext;
            }
        }

        private void ToggleSelection()
        {
            // Any missing link yields null, as does a top page that isn't a ConversationPage;
            // either way the long press is ignored.
            var page = (Application.Current.MainPage as MasterDetailPage)?.Detail?.Navigation?.NavigationStack?.LastOrDefault() as ConversationPage;
            if (page == null)
            {
                return;
            }
            page.HoldItemSelected(BindingContext);
        }
    }
}
