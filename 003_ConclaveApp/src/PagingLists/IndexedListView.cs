/*
 * A list view that pages in items on demand. When the last item appears, it calls a page function
 * on a background task with the current page number and appends the returned items on the main
 * thread. Each item's Index is kept equal to its position, and TotalItems mirrors the count, which
 * is how the last item is recognised. Callers set ItemSourceFunc, then call StartLoadingData for
 * the first page, and ResetList starts over from page 1. Errors go to ExceptionOccurred instead of
 * being thrown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;

namespace ConclaveApp.PagingLists
{
    public class IndexedListView : ListView
    {
        /// <summary>
        /// This is a public delegate field, not an event, and each error caught in this class is
        /// passed to it.
        /// </summary>
        public EventHandler<Exception> ExceptionOccurred;
        private Task GetItemsSourcesTask;

        public Func<int, IEnumerable<IIndexedItemsSource>> ItemSourceFunc
        {
            get => (Func<int, IEnumerable<IIndexedItemsSource>>)GetValue(ItemSourceFuncProperty);
            set => SetValue(ItemSourceFuncProperty, value);
        }
        public ObservableCollection<IIndexedItemsSource> IndexedItemsSource
        {
            get => (ObservableCollection<IIndexedItemsSource>)GetValue(IndexedItemsSourceProperty);
            set
            {
                SetValue(IndexedItemsSourceProperty, value);
                ItemsSource = value;
            }
        }
        /// <summary>
        /// Loads the next page even if a load is already running, unlike the scroll trigger, which
        /// waits for IsBusy to clear.
        /// </summary>
        public void StartLoadingData()
        {
            LoadData();
        }
        public event EventHandler<bool> LoadingChanged;
        public event EventHandler<IList<IIndexedItemsSource>> CollectionAdded;
        /// <summary>
        /// True from the start of a load until its task has finished, queued or running.
        /// </summary>
        public bool IsBusy => !GetItemsSourcesTask.IsCompleted;
        /// <summary>
        /// The number of items held, used to find the last index and to number appended items.
        /// </summary>
        private int TotalItems;
        /// <summary>
        /// The page number passed to ItemSourceFunc next. It advances only after a non-null result,
        /// so a null result repeats the same page on the next trigger.
        /// </summary>
        public int PageIndex = 1;
        public IndexedListView()
        {
            IndexedItemsSource = new ObservableCollection<IIndexedItemsSource>();
            // A completed task makes IsBusy start out false.
            GetItemsSourcesTask = Task.CompletedTask;
        }
        public void ResetList()
        {
            // Returns to page 1. Clearing the collection also runs the renumbering handler, which
            // leaves TotalItems at 0.
            PageIndex = 1;
            TotalItems = 0;

            IndexedItemsSource?.Clear();
        }
        #region Bindable Properties
        public static readonly BindableProperty ItemSourceFuncProperty = BindableProperty.Create(nameof(ItemSourceFunc), typeof(Func<int, IEnumerable<IIndexedItemsSource>>), typeof(IndexedListView), propertyChanged: ItemSourceFuncChanged, defaultBindingMode: BindingMode.OneWay);
        public static readonly BindableProperty IndexedItemsSourceProperty = BindableProperty.Create(nameof(IndexedItemsSource), typeof(IEnumerable<IIndexedItemsSource>), typeof(IndexedListView), propertyChanged: IndexedItemsSourceChanged, defaultBindingMode: BindingMode.TwoWay);
        #endregion
        #region Methods
        private static void IndexedItemsSourceChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var listView = bindable as IndexedListView;
            try
            {
                if (listView?.IndexedItemsSource == null)
                {
                    return;
                }
                // A binding sets the value without the property setter, so the list is shown here.
                listView.ItemsSource = listView.IndexedItemsSource;

                // Renumbers every item after any change so Index matches position, and the count
                // follows. After removing the third of five items, the rest become 0..3.
                listView.IndexedItemsSource.CollectionChanged += (s, e) =>
                {
                    int i = 0;
                    foreach (var item in listView.IndexedItemsSource)
                    {
                        item.Index = i++;
                    }
                    listView.TotalItems = i;
                };
            }
            catch (Exception ex)
            {
                listView?.ExceptionOccurred?.Invoke(bindable, ex);
            }
        }
        private static void ItemSourceFuncChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var listView = bindable as IndexedListView;
            try
            {
                if (listView?.ItemSourceFunc == null)
                {
                    // Clearing the function unhooks paging, so scrolling loads no more pages.
                    listView.RemoveHandlers();
                    return;
                }
                // Paging is driven by ItemAppearing, so it is hooked only while a page function is
                // set, and once however often it is set.
                listView.RemoveHandlers();
                listView.ItemAppearing += listView.ListView_ItemAppearing;
            }
            catch (Exception ex)
            {
                listView?.ExceptionOccurred?.Invoke(bindable, ex);
            }
        }
        private void RemoveHandlers()
        {
            ItemAppearing -= ListView_ItemAppearing;
        }
        void ListView_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            try
            {
                int dataitemscount = (sender as IndexedListView).IndexedItemsSource.Count();
                // Loads only when the appearing item is the last one and no load is running. With
                // 20 items indexed 0 to 19, TotalItems is 20, so item 19 triggers the next page.
                if (TotalItems - 1 == (e.Item as IIndexedItemsSource).Index && !IsBusy)
                {
                    LoadData();
                }
            }
            catch (Exception ex)
            {
                ExceptionOccurred?.Invoke(this, ex);
            }
        }
        private void LoadData()
        {
            // The page function runs off the main thread.
            GetItemsSourcesTask = Task.Run(() =>
            {
                var items = ItemSourceFunc?.Invoke(PageIndex);
                if (items == null)
                {
                    return;
                }
                // An empty page still advances PageIndex but adds nothing, so no new last item
                // appears to trigger another load.
                PageIndex++;
                AddCollection(items.ToList());
            });
            // Raised with a null sender on the calling thread, after the task is started.
            LoadingChanged?.Invoke(null, true);
            // The false signal is raised on the main thread whether the task succeeded or faulted;
            // a fault is reported first.
            GetItemsSourcesTask.ContinueWith(t => { Device.BeginInvokeOnMainThread(() => { if (t.IsFaulted) ExceptionOccurred?.Invoke(this, t.Exception); LoadingChanged?.Invoke(null, false); }); });
        }
        private void AddCollection(List<IIndexedItemsSource> Items)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    Items.ForEach(x =>
                    {
                        // Each item is numbered from the running count before it is added, and the
                        // change handler then renumbers the whole list the same way.
                        x.Index = TotalItems++;
                        IndexedItemsSource.Add(x);
                    });
                }
                catch (Exception ex)
                {
                    ExceptionOccurred?.Invoke(this, ex);
                }
            });
            // Raised on the loading thread once the additions are queued, so handlers may run
            // before the items are in the collection.
            CollectionAdded?.Invoke(this, Items);
        }
        #endregion
    }
}
