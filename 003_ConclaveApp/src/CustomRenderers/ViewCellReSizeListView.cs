using PagingList;
using System;
using Xamarin.Forms;

namespace ConclaveApp.CustomRenderers
{
    /// <summary>
    /// Raises ForceUpdateReSize on request; with no subscribers the call does nothing.
    /// IndexedViewCellReSizeListView repeats this for IndexedListView.
    /// </summary>
    public class ViewCellReSizeListView : ListView
    {
        public event Action ForceUpdateReSize;
        public void InvokeForceUpdateReSizeEvent()
        {
            ForceUpdateReSize?.Invoke();
        }
    }

    public class IndexedViewCellReSizeListView : IndexedListView
    {
        public event Action ForceUpdateReSize;

        public void InvokeForceUpdateReSizeEvent()
        {
            ForceUpdateReSize?.Invoke();
        }
    }
}
