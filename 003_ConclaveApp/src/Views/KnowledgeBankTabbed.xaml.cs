/*
 * Builds a tabbed page with two list tabs, a default one and one built with "All", plus a toolbar
 * button that pushes a search page. The constructor stores itself and both tabs in static fields,
 * so other code can switch the selected tab through the two methods.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ConclaveApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class KnowledgeBankTabbed : TabbedPage
    {
        public static KnowledgeBankTabbed knowledgeBankTabbed;
        public static KnowledgeBankListView LastSearchPage;
        public static KnowledgeBankListView AllPage;

        public KnowledgeBankTabbed()
        {
            InitializeComponent();
            this.Children.Add(LastSearchPage = new KnowledgeBankListView());
            this.Children.Add(AllPage = new KnowledgeBankListView("All"));

            this.ToolbarItems.Add(new ToolbarItem("", "search.png", () =>
            {
                Navigation.PushAsync(new KnowledgeBankListSearch());

            }, ToolbarItemOrder.Default, 0));

            // Each new instance overwrites these statics, so they refer to the most recently built
            // page.
            knowledgeBankTabbed = this;
        }

        public void ChangeCurrentPage()
        {

           this.CurrentPage = LastSearchPage;
        }

        public void ChangeCurrentTabToAll()
        {
            this.CurrentPage = AllPage;
        }
    }
}
