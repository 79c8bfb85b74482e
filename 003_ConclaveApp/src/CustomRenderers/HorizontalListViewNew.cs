/*
 * Keeps one view per item in a horizontal StackLayout inside a horizontal scroll view with no
 * scroll bar. Changing ItemsSource or ItemTemplate rebuilds all views. Collection changes passed
 * to HorizontalListView_CollectionChanged insert or remove single views by index, and any other
 * change rebuilds; this class never subscribes that handler itself. Each item view gets a tap
 * recognizer that writes its BindingContext to SelectedItem. RaiseItemSelected then reports the
 * item with its position in ItemsSource.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;

namespace ConclaveApp.CustomRenderers
{
    /// <summary>
    /// A horizontal strip of item views built from ItemTemplate, one per item of ItemsSource.
    /// Tapping an item (or setting SelectedItem) raises ItemSelected. An ObservableCollection
    /// source is followed through HorizontalListView_CollectionChanged; each item view added
    /// raises ChildAdded with this list as sender.
    /// </summary>
    public class HorizontalListViewNew : ScrollView
    {
        /// <summary>
        /// Any new source rebuilds every view.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(HorizontalListViewNew), null, propertyChanged: (b, o, n) => ((HorizontalListViewNew)b).Rebuild());

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(HorizontalListViewNew), null, propertyChanged: (b, o, n) => ((HorizontalListViewNew)b).Rebuild());

        /// <summary>
        /// Two-way, and every real change raises ItemSelected.
        /// </summary>
        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(HorizontalListViewNew), null, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((HorizontalListViewNew)b).RaiseItemSelected(n));

        /// <summary>
        /// Hides Element.ChildAdded; subscribers through this type hear only of item views added by
        /// AddItemView.
        /// </summary>
        public new event EventHandler<ElementEventArgs> ChildAdded;

        public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;

        readonly StackLayout itemsLayout;

        public HorizontalListViewNew()
        {
            Orientation = ScrollOrientation.Horizontal;
            HorizontalScrollBarVisibility = ScrollBarVisibility.Never;
            Content = itemsLayout = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 5 };
        }

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        /// <summary>
        /// Setting it raises ItemSelected, also when the item is the one already selected.
        /// </summary>
        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set
            {
                // An equal value would not fire propertyChanged, so the event is raised directly;
                // tapping the selected item twice raises it twice.
                if (Equals(SelectedItem, value))
                    RaiseItemSelected(value);
                else
                    SetValue(SelectedItemProperty, value);
            }
        }

        /// <summary>
        /// The view built for an item, or null.
        /// </summary>
        public View GetView(object item) => itemsLayout.Children.FirstOrDefault(x => Equals(x.BindingContext, item));

        public void HorizontalListView_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                // An add with an unknown position falls to the default case and rebuilds.
                case NotifyCollectionChangedAction.Add when e.NewStartingIndex >= 0:
                    // New views go to consecutive positions; two items added at index 3 land at 3
                    // and 4.
                    for (int i = 0; i < e.NewItems.Count; i++)
                        AddItemView(e.NewItems[i], e.NewStartingIndex + i);
                    break;
                case NotifyCollectionChangedAction.Remove when e.OldStartingIndex >= 0:
                    // Removes at the same index each time because later views shift down, and
                    // stops early if the layout runs out of views.
                    for (int i = 0; i < e.OldItems.Count && e.OldStartingIndex < itemsLayout.Children.Count; i++)
                        itemsLayout.Children.RemoveAt(e.OldStartingIndex);
                    break;
                default:
                    // Replace, Move, Reset, and adds or removes without a position rebuild
                    // everything from ItemsSource.
                    Rebuild();
                    break;
            }
        }

        void Rebuild()
        {
            itemsLayout.Children.Clear();
            // Without both a source and a template, the strip stays empty.
            if (ItemsSource == null || ItemTemplate == null)
                return;
            int index = 0;
            foreach (var item in ItemsSource)
                AddItemView(item, index++);
        }

        void AddItemView(object item, int index)
        {
            if (ItemTemplate == null)
                return;
            // A DataTemplateSelector picks the template for each item.
            var template = ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, this) : ItemTemplate;
            var content = template.CreateContent();
            // Templates may produce a ViewCell or a View; any other type throws
            // InvalidCastException.
            var view = content is ViewCell cell ? cell.View : (View)content;
            view.BindingContext = item;
            var tap = new TapGestureRecognizer();
            // Reads BindingContext at tap time, so the view's current context is what gets
            // selected.
            tap.Tapped += (s, e) => SelectedItem = view.BindingContext;
            view.GestureRecognizers.Add(tap);
            // The index is clamped to the child count; index 7 with 3 children appends at the end.
            itemsLayout.Children.Insert(Math.Min(index, itemsLayout.Children.Count), view);
            ChildAdded?.Invoke(this, new ElementEventArgs(view));
        }

        void RaiseItemSelected(object item)
        {
            // Walks the whole source to find the position; gives -1 when the item is absent or
            // there is no source.
            var index = ItemsSource?.Cast<object>().ToList().IndexOf(item) ?? -1;
            ItemSelected?.Invoke(this, new SelectedItemChangedEventArgs(item, index));
        }
    }
}
