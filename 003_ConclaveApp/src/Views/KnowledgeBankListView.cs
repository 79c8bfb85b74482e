namespace ConclaveApp.Views
{
    /// <summary>
    /// A tab of KnowledgeBankTabbed. The knowledge bank is not offered yet (its menu item opens
    /// CommingSoonPage), so each tab shows the coming-soon page under its own title.
    /// </summary>
    public class KnowledgeBankListView : CommingSoonPage
    {
        public KnowledgeBankListView() : this(null)
        {
        }

        public KnowledgeBankListView(string category)
        {
            Title = category ?? "Last Search";
        }
    }
}
