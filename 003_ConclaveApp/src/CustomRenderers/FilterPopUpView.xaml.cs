/*
 * A popup list of selectable filter items, with a search bar and a select-all check box. The
 * constructor copies the given items into an observable collection bound to the list, and returns
 * that same collection to the caller through the out parameter. Searching rebuilds the collection
 * from the chosen search function. The select-all box sets every item, item check boxes keep
 * select-all in step, and a tap handler hides the view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ConclaveApp.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ConclaveApp.CustomRenderers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FilterPopUpView : ContentView
    {
        public System.Collections.ObjectModel.ObservableCollection<FilterPopUpItem> BoundFilterPopUpItems { get; set; }

        private readonly Func<string, IEnumerable<FilterPopUpItem>> _loadData = default;

        internal FilterPopUpView(Func<string, IEnumerable<FilterPopUpItem>> LoadData,
            IEnumerable<FilterPopUpItem> filterPopUpItems, out System.Collections.ObjectModel.ObservableCollection<FilterPopUpItem> BoundFilterPopUpItems)
        {
            InitializeComponent();

            // Without a caller function, search filters the original items rather than the current
            // list, so results never narrow cumulatively; the match is case-sensitive.
            _loadData = LoadData ?? (text => filterPopUpItems.Where(x => x.Name.Contains(text)));
            BindingContext = this;
            // The caller and the list share this one instance, so edits either side shows up in
            // both.
            this.BoundFilterPopUpItems = BoundFilterPopUpItems = new System.Collections.ObjectModel.ObservableCollection<FilterPopUpItem>(filterPopUpItems);
            MainListView.SetBinding(ListView.ItemsSourceProperty, nameof(BoundFilterPopUpItems));
            // Sixty percent of the main page height, e.g. 800 gives 480.
            MainGrid.HeightRequest = Application.Current.MainPage.Height * .6;

            SelctedAllCheckBox.CheckedChanged += SelctedAllCheckBox_CheckedChanged;
        }


        private void MainSearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The list reloads here only when the text becomes blank; other typing waits for the
            // search button.
            if (string.IsNullOrWhiteSpace(e.NewTextValue))
            {
                BoundFilterPopUpItems.Clear();
                foreach (var item in _loadData(MainSearchBar.Text))
                {
                    BoundFilterPopUpItems.Add(item);
                }
            }
        }

        private void MainSearchBar_SearchButtonPressed(object sender, EventArgs e)
        {
            BoundFilterPopUpItems.Clear();
            foreach (var item in _loadData(MainSearchBar.Text))
            {
                BoundFilterPopUpItems.Add(item);
            }
        }

        private void SelctedAllCheckBox_CheckedChanged(object sender, CustomRenderers.CustomRadioButtonSample.Helper.EventArgs<bool> e)
        {
            foreach (FilterPopUpItem item in BoundFilterPopUpItems)
                item.IsSelected = e.Value;

        }

        private void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
            IsVisible = false;
        }

       
        /// <summary>
        /// Unchecking one item clears select-all; checking one sets select-all only when every item
        /// is now selected. The select-all handler is passed so its loop does not overwrite every
        /// item.
        /// </summary>
        private void CheckBox_CheckedChanged(object sender, CustomRenderers.CustomRadioButtonSample.Helper.EventArgs<bool> e)
        {
            // check all & unchek one
            if (!e.Value)
            {
                GeneralMethods.ChangeCheckboxWithoutRaisingEvent(SelctedAllCheckBox, SelctedAllCheckBox_CheckedChanged, e.Value);
                return;
            }

            // one checked if all items check check all
            GeneralMethods.ChangeCheckboxWithoutRaisingEvent(SelctedAllCheckBox, SelctedAllCheckBox_CheckedChanged, BoundFilterPopUpItems.All(x => x.IsSelected));
        }
    }
}
