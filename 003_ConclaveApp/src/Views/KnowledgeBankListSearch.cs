namespace ConclaveApp.Views
{
    /// <summary>
    /// The knowledge bank search; like its tabs it shows the coming-soon page for now.
    /// </summary>
    public class KnowledgeBankListSearch : CommingSoonPage
    {
        public KnowledgeBankListSearch()
        {
            Title = "Search";
        }
    }
}
