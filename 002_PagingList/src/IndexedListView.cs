using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace PagingList
{
    public interface IIndexedItemsSource
    {
        int Index { get; set; }
    }

    /// <summary>
    /// Indexed list view. Inherits from List view
    /// </summary>
    public class IndexedListView : ListView
    {
        private int TotalItems;
        public int PageIndex = 1;
        public async Task StartLoadingDataAsync()
        {
            await LoadData();
        }

        /// <summary>
        /// Indexed list view.
        /// </summary>
        public IndexedListView()
        {
            IndexedItemsSource = new ObservableCollection<IIndexedItemsSource>();
        }

        /// <summary>
        /// Resets the list.
        /// </summary>
        public void ResetList()
        {
            PageIndex = 1;
            TotalItems = 0;
            IndexedItemsSource?.Clear();
        }

        private static void IndexedItemsSourceChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var listView = bindable as IndexedListView;
            if(listView?.IndexedItemsSource == null)
            {
                return;
            }
            // A binding sets the value without the property setter, so the list is shown here.
            ((ListView)listView).ItemsSource = listView.IndexedItemsSource;
            listView.IndexedItemsSource.CollectionChanged += (s, e) =>
            {
                var index = 0;
                foreach (var item in listView.IndexedItemsSource)
                {
                    item.Index = index++;
                }
                listView.TotalItems = index;
            };
        }

        /// <summary>
        /// The indexed items source property.
        /// </summary>
        public static readonly BindableProperty IndexedItemsSourceProperty =
            BindableProperty.Create(nameof(IndexedItemsSource), typeof(IEnumerable<IIndexedItemsSource>), typeof(IndexedListView), null, BindingMode.TwoWay, null, IndexedItemsSourceChanged);

        /// <summary>
        /// Gets or sets the item source func.
        /// </summary>
        /// <value>The item source func.</value>
        public Func<int, CancellationTokenSource, IEnumerable<IIndexedItemsSource>> ItemSourceFunc
        {
            get => itemSourceFunc;
            set
            {
                itemSourceFunc = value;
                ItemSourceFuncChanged();
            }
        }
        private Func<int, CancellationTokenSource, IEnumerable<IIndexedItemsSource>> itemSourceFunc;

        private void ItemSourceFuncChanged()
        {
            if (ItemSourceFunc == null)
            {
                RemoveHandlers();
                return;
            }
            ItemAppearing += ItemsLoadMayBegin;
        }

        private void RemoveHandlers()
        {
            ItemAppearing -= ItemsLoadMayBegin;
        }

        /// <summary>
        /// Gets or sets the indexed items source.
        /// </summary>
        /// <value>The indexed items source.</value>
        public ObservableCollection<IIndexedItemsSource> IndexedItemsSource
        {
            get => (ObservableCollection<IIndexedItemsSource>)GetValue(IndexedItemsSourceProperty);
            set
            {
                SetValue(IndexedItemsSourceProperty, value);
                base.ItemsSource = value;
            }
        }

        /// <summary>
        /// Gets the item source.
        /// </summary>
        /// <value>The item source.</value>
        private IEnumerable ItemsSource { get; }

        /// <summary>
        /// Gets a value indicating whether this <see cref="T:PagingList.IndexedListView"/> is busy.
        /// </summary>
        /// <value><c>true</c> if is busy; otherwise, <c>false</c>.</value>
        public bool IsBusy { get; private set; }

        /// <summary>
        /// Occurs when loading Changed.
        /// </summary>
        public event EventHandler<bool> LoadingChanged;

        /// <summary>
        /// Occurs when exception occurs while loading.
        /// </summary>
        public event EventHandler<Exception> OnExceptionWhileLoading;

        /// <summary>
        /// Occurs when collection added.
        /// </summary>
        public event EventHandler<IList<IIndexedItemsSource>> CollectionAdded;

        #region Private

        protected virtual async void ItemsLoadMayBegin(object sender, ItemVisibilityEventArgs e)
        {
            if (TotalItems - 1 == (e.Item as IIndexedItemsSource).Index && !IsBusy)
            {
                await LoadData().ConfigureAwait(false);
            }
        }

        private CancellationTokenSource tokenSource;

        public CancellationTokenSource TokenSource { get => tokenSource ?? (tokenSource = new CancellationTokenSource()); set => tokenSource = value; }

        private async Task LoadData()
        {
            try
            {
                IsBusy = true;
                LoadingChanged?.Invoke(null, true);
                var result = await Task.Run(() =>
                {
                    var items = ItemSourceFunc?.Invoke(PageIndex, TokenSource);
                    if (items == null)
                        return null;
                    PageIndex++;
                    return items.Select((x) =>
                    {
                        x.Index = TotalItems++;
                        return x;
                    }).ToList();
                });
                if (result == null)
                    return;
                AddCollection(result);
            }
            catch (Exception e)
            {
                OnExceptionWhileLoading?.Invoke(null, e);
            }
            finally
            {
                LoadingChanged?.Invoke(null, false);
                IsBusy = false;
            }
        }

        private void AddCollection(List<IIndexedItemsSource> Items)
        {
            Items.ForEach(x => IndexedItemsSource.Add(x));
            CollectionAdded?.Invoke(this, Items);
        }

        #endregion
    }
}
