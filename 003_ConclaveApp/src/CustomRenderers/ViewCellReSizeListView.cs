using PagingList;
using System;
using Xamarin.Forms;

namespace ConclaveApp.CustomRenderers
{
    /// <summary>
    /// Raises ForceUpdateReSeize on request; with no subscribers the call does nothing.
    /// IndexedViewCellReSizeListView repeats this for IndexedListView.
    /// </summary>
    public class ViewCellReSizeListView : ListView
    {
        public event Action ForceUpdateReSeize;
        public void InvokeForceUpdateReSeizeEvent()
        {
            ForceUpdateReSeize?.Invoke();
        }
    }

    public class IndexedViewCellReSizeListView : IndexedListView
    {
        public event Action ForceUpdateReSeize;

        public void InvokeForceUpdateReSeizeEvent()
        {
            ForceUpdateReSeize?.Invoke();
        }
    }
}
