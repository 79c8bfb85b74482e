/*
 * Connects a subclass's IndexedListView to paging: SetupPagingListView installs a refresh command,
 * a loading handler and the subclass's loader function, and a refresh resets the list before
 * loading starts again.
 */
using PagingList;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ConclaveApp.Helpers
{
    public abstract class BaseListViewPage : BaseContentPage
    {
        protected abstract PagingList.IndexedListView BaseMainListView { get; }
        protected abstract Func<int, System.Threading.CancellationTokenSource, IEnumerable<PagingList.IIndexedItemsSource>> ItemSourceFunc { get; }
        /// <summary>
        /// Call once: each call adds one more LoadingChanged handler.
        /// </summary>
        protected void SetupPagingListView()
        {
            BaseMainListView.RefreshCommand = new Command(async () =>
           {
               try
               {
                   // Failures are passed to TrackError instead of escaping the command.
                   await RefreshDataAsync().ConfigureAwait(false);
               }
               catch (Exception ex)
               {
                   AppCenterMethods.TrackError(ex);
               }
           });
            BaseMainListView.LoadingChanged += (_, e) =>
            {
                // e is the new loading flag; when it turns false the no-record check runs, and
                // both flags are set on the main thread because they drive the UI.
                if (!e)
                {
                    GeneralMethods.ApplyNoRecordFromAnotherThread(BaseMainListView.IndexedItemsSource, BaseMainListView);
                }
                Device.BeginInvokeOnMainThread(() =>
                {
                    BaseMainListView.IsRefreshing = IsBusy = e;
                });
            };
            BaseMainListView.ItemSourceFunc = ItemSourceFunc;
        }
        protected virtual Task RefreshDataAsync()
        {
            BaseMainListView.ResetList();
            return BaseMainListView.StartLoadingDataAsync();
        }
    }
}
