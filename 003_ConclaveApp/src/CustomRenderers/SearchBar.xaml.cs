/*
 * Search bar view that swaps a list's ItemsSource between the caller's original collection and its
 * search result collection. Completing a non-empty entry awaits the LoadData callback with the
 * text and true, then shows the search collection. Clearing the text shows the original collection
 * again and raises SwitchToOriginalList. Focus changes toggle between the search icon and the
 * clear icon.
 */
using ConclaveApp.Helpers;
using System;
using System.Collections;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ConclaveApp.CustomRenderers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchBar : ContentView
    {
        public delegate void SwitchToOriginalListDelegate();
        public event SwitchToOriginalListDelegate SwitchToOriginalList;

        private readonly Action _navigateBack;
        protected ListView MainList
        {
            get; set;
        }
        private IEnumerable OriginalResult
        { get; set; }
        protected IEnumerable SearchResult
        { get; set; }
        protected Func<string, bool, Task> LoadData
        {
            get; set;
        }
        public bool IsSearchTextNullOrEmpty
        {
            get
            { return string.IsNullOrEmpty(SearchEntry.Text); }
        }

        public Entry SearchEntryView
        {
            get { return SearchEntry; }
        }

        /// <summary>
        /// Only references are stored and the collections are not copied, so the list shows
        /// whatever the SearchResult object holds once LoadData completes.
        /// </summary>
        public SearchBar(IEnumerable OriginalResult, IEnumerable SearchResult, ListView MainList, Func<string, bool, Task> LoadData, Action navigateBack)
        {
            InitializeComponent();

            this.OriginalResult = OriginalResult;
            this.SearchResult = SearchResult;
            this.MainList = MainList;
            this.LoadData = LoadData;
            this._navigateBack = navigateBack;
        }
        private void BackButtonTapped(object sender, EventArgs e)
        {
            _navigateBack?.Invoke();
            TapGestureRecognizer_Tapped_1(null, null);
        }
        protected async virtual void SearchEntry_Completed(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(SearchEntry.Text))
                {
                    return;
                }

                // Any exception from the load is reported below and leaves the list on its current
                // source.
                await LoadData?.Invoke(SearchEntry.Text, true);

                MainList.ItemsSource = SearchResult;
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
        }

        private void SearchEntry_Focused(object sender, FocusEventArgs e)
        {
            SearchIcon.IsVisible = false;
            CrossIcon.IsVisible = true;
        }

        private void SearchEntry_Unfocused(object sender, FocusEventArgs e)
        {
            // If text remains, the clear icon stays visible so the user can still reset the entry.
            if (string.IsNullOrEmpty(SearchEntry.Text))
            {
                SearchIcon.IsVisible = true;
                CrossIcon.IsVisible = false;
            }

        }
        private void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
            SearchEntry.Text = string.Empty;
            SearchIcon.IsVisible = true;
            CrossIcon.IsVisible = false;
        }

        private void TapGestureRecognizer_Tapped_4(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Only an empty new text triggers anything; typed text is ignored until the entry is
        /// completed. The original list is restored before subscribers are notified.
        /// </summary>
        protected virtual void Entry_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.NewTextValue))
            {
                MainList.ItemsSource = OriginalResult;
                SwitchToOriginalList?.Invoke();
            }
        }
    }
}
