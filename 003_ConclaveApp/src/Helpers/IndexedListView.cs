/*
 * Extends ListView with paged, incremental loading: when the item whose Index is one less than the
 * running count appears, a background task calls ItemSourceFunc with PageIndex, and the results
 * are numbered and appended to IndexedItemsSource on the main thread. TotalItems, PageIndex and
 * GetItemsSourcesTask are shared by the appearing handler, LoadData and AddCollection. IsBusy
 * reads that task so a second fetch does not start while one is running. LoadingChanged reports
 * the start and end of each load, and CollectionAdded passes each appended batch. ResetList
 * restarts paging from page 1, while ReloadList takes over an already loaded collection at a given
 * page.
 */
using ConclaveApp.LiveWall.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ConclaveApp.Helpers
{
    public class IndexedListView : ListView
    {
        public delegate void LoadingChangedDelegate(bool IsBusy);
        public event LoadingChangedDelegate LoadingChanged;
        /// <summary>
        /// Raised on the main thread after each batch is appended, with the batch as ItemSourceFunc
        /// returned it.
        /// </summary>
        public event EventHandler<IList<PostListModel>> CollectionAdded;

        /// <summary>
        /// The latest page fetch; it starts as a completed task so IsBusy is false before any load.
        /// </summary>
        Task GetItemsSourcesTask;

        /// <summary>
        /// Setting a non-null function subscribes ListView_ItemAppearing; setting null unsubscribes
        /// it, which stops further paging.
        /// </summary>
        public static readonly BindableProperty ItemSourceFuncProperty =
            BindableProperty.Create("ItemSourceFunc", typeof(Func<int,IEnumerable<PostListModel>>), typeof(IndexedListView), null,propertyChanged: ItemSourceFuncChanged);

        /// <summary>
        /// Two-way, so a bound view model shares the same collection that the view appends to.
        /// </summary>
        public static readonly BindableProperty IndexedItemsSourceProperty =
     BindableProperty.Create("IndexedItemsSource", typeof(IEnumerable<PostListModel>), typeof(IndexedListView), null, BindingMode.TwoWay,propertyChanged: IndexedItemsSourceChanged);


        public Func<int,IEnumerable<PostListModel>> ItemSourceFunc
        {
            get { return (Func<int, IEnumerable<PostListModel>>)GetValue(ItemSourceFuncProperty); }
            set
            {
                SetValue(ItemSourceFuncProperty, value);
            }
        }

        public ObservableCollection<PostListModel> IndexedItemsSource
        {
            get { return (ObservableCollection<PostListModel>)GetValue(IndexedItemsSourceProperty); }
            set
            {
                SetValue(IndexedItemsSourceProperty, value);
                // Setting it from code also shows the collection in the list at once.
                ItemsSource = value;
            }
        }

        public bool IsBusy => !GetItemsSourcesTask.IsCompleted;

        public IndexedListView()
        {
            GetItemsSourcesTask = Task.CompletedTask;
        }

        /// <summary>
        /// Count of numbered items; each appended item takes the current value as its Index, so
        /// this is always the next Index to hand out.
        /// </summary>
        int TotalItems;

        /// <summary>
        /// Puts paging back to page 1 and empties the collection in place, so the same instance
        /// stays bound.
        /// </summary>
        public void ResetList()
        {
            PageIndex = 1;
            TotalItems = 0;
            IndexedItemsSource?.Clear();
        }
        /// <summary>
        /// A non-null collection is adopted and paging resumes from the given page without
        /// fetching. For null, ResetList overwrites the passed PageIndex with 1 and a fresh load
        /// starts.
        /// </summary>
        public void ReloadList(ObservableCollection<PostListModel> Items, int PageIndex)
        {
            this.PageIndex = PageIndex;
            if(Items!=null)
            {
                LoadingChanged?.Invoke(true);
                IndexedItemsSource = Items;
                // TotalItems must match the adopted count so that the last item's Index can
                // trigger the next page.
                TotalItems = IndexedItemsSource.Count;
                LoadingChanged?.Invoke(false);
            }
            else
            {
                ResetList();
                StartLoadingData();
            }
            
        }

        static void IndexedItemsSourceChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var listView = bindable as IndexedListView;

            if (listView?.IndexedItemsSource == null)
                return;
            // A binding sets the value without the property setter, so the list is shown here.
            listView.ItemsSource = listView.IndexedItemsSource;
            // Renumbers every item from 0 on each change and sets TotalItems to the count, so
            // Index stays a position. For example, after one of 5 items is removed, the remaining
            // items get 0 to 3 and TotalItems becomes 4.
            listView.IndexedItemsSource.CollectionChanged += (s, e) =>
            {
                int i = 0;
                foreach (var item in listView.IndexedItemsSource)
                    item.Index = i++;
                listView.TotalItems = i;
            };
        }

        static void ItemSourceFuncChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var listView = bindable as IndexedListView;

            
            if (listView?.ItemSourceFunc == null)
            {
                listView.RemoveHandlers();
              return;
            }
               
            // Removed first, so repeated assignments never attach the handler twice.
            listView.RemoveHandlers();
            listView.ItemAppearing += listView.ListView_ItemAppearing;

        }

        void RemoveHandlers()
        {
            this.ItemAppearing -= ListView_ItemAppearing;
        }

        /// <summary>
        /// Next page number to request; it advances only after a page returns at least one item.
        /// </summary>
        public int PageIndex = 1;


        void ListView_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            var totalItems = (sender as IndexedListView).IndexedItemsSource.Count();
            var currentLastItemIndex = (e.Item as PostListModel).Index;
           
             // Fetches only when the appearing item is the last numbered one and no fetch is
             // running. With 10 items, the item with Index 9 triggers it.
             if (TotalItems-1 == currentLastItemIndex && !IsBusy)
                 LoadData();
        }

        public void StartLoadingData()
        {
            LoadData();
        }

        void LoadData()
        {
            // The page function runs off the UI thread. A null or empty result leaves PageIndex
            // unchanged, so the same page is requested again next time.
            this.GetItemsSourcesTask = Task.Run(() =>
            {
                var items = ItemSourceFunc?.Invoke(PageIndex);
                if (items == null || !items.Any())
                    return;

                PageIndex++;

                
                AddCollection(items.ToList());
            });

            // Signalled after the task starts. The matching false comes from the continuation on
            // the main thread, whether the fetch succeeded, returned nothing or faulted.
            LoadingChanged?.Invoke(true);

            GetItemsSourcesTask.ContinueWith(t =>
            {
                if (t.IsFaulted)
                    AppCenterMethods.TrackError(t.Exception);
                Device.BeginInvokeOnMainThread(() => LoadingChanged?.Invoke(false));
            });
           
        }

        void AddCollection(List<PostListModel> Items)
        {
            // Appending runs on the main thread because the collection is bound to the list view;
            // an error is logged and CollectionAdded still fires.
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    Items.ForEach(x => 
                    {
                        // Post-increment: with TotalItems at 20, a batch of 3 gets Index 20, 21
                        // and 22 and leaves TotalItems at 23.
                        x.Index = TotalItems++;
                        
                        IndexedItemsSource.Add(x);
                    });
                }
                catch (Exception e)
                {
                    AppCenterMethods.TrackError(e);
                }
                CollectionAdded?.Invoke(this, Items);
            });
        }
    }
}
