/*
 * Shows a paged list of contacts fetched from the server and either opens a chat with the tapped
 * contact or, when a tabbed page is given, toggles contacts into that page's shared selection
 * before moving on to group creation. The first constructor builds the list for a title, and its
 * search button pushes the second constructor, which takes a copy of the loaded items, the same
 * ContactSearch and a search bar. Both run StartUp to wire the list, the busy indicator and the
 * selection handlers. OnAppearing starts the first load, and LoadData fetches one page per call
 * into Items or SearchResultItems, each with its own page counter; scrolling to the last row asks
 * for the next page.
 */
using ConclaveApp.CustomRenderers;
using ConclaveApp.Helpers;
using ConclaveApp.Chat.Models;
using ConclaveApp.LiveWall;
using ConclaveApp.Views;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ConclaveApp.Chat.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactListPage : ContentPage
    {
        /// <summary>
        /// Top inserts a fetched page ahead of the existing rows; Bottom appends it after them.
        /// </summary>
        public enum DirectionEnum
        {
            Top,
            Bottom
        };
        /// <summary>
        /// True until OnAppearing starts a load; a return from a chat sets it true again, so the
        /// list reloads when the page shows next.
        /// </summary>
        bool IsFirstTime = true;
        private string SelectedName;
        private string SelectedOrg;
        private string SelectedSector;
        private string CurrentCityName;
        /// <summary>
        /// Shared filter and paging state; LoadData builds it on first use from the sector,
        /// organisation, city and blocked flag, and the search page receives the same instance.
        /// </summary>
        ContactSearch contactSearch;
        private string SearchText;
        private bool IsCreateGroup;
        private bool IsBlocked;
        /// <summary>
        /// Not null only in group mode, where its SelectedContacts collection holds the chosen
        /// contacts.
        /// </summary>
        private ContactTabbedPage TabbedPage;
        private bool _Busy;

        public ContactListPage(string _Title, string _SelectedName = "", string _SelectedOrg = "", string _SelectedSector = "", ContactTabbedPage tabbedPage = null)
        {
            InitializeComponent();
            Title = _Title;
            SelectedName = _SelectedName;
            SelectedOrg = _SelectedOrg;
            SelectedSector = _SelectedSector;
            Items = new ObservableCollection<ContactDetailModel>();

            ToolbarItems.Add(
               new ToolbarItem(
                   "Search",
                   "search.png",
                   async () =>
                   {
                       // The search page gets a new collection copied from Items, so its loads
                       // with empty text fill that copy and not this page's list.
                       await this.Navigation.PushAsync(new ContactListPage(
                                                            new ObservableCollection<ContactDetailModel>(Items),
                                                            TabbedPage,
                                                            contactSearch,
                                                            Title
                                                            ));
                   },
                   ToolbarItemOrder.Primary));

            // The assignment stores tabbedPage and sets IsCreateGroup when it is not null; it must
            // come before StartUp, which reads TabbedPage.
            IsCreateGroup = (TabbedPage = tabbedPage) is object;
            StartUp(IsCreateGroup);
            // Read only when LoadData first builds contactSearch, which happens after
            // construction.
            IsBlocked = _Title.Equals("Blocked contacts");
        }

        public ContactListPage(ObservableCollection<ContactDetailModel> Items,
                               ContactTabbedPage tabbedPage,
                               ContactSearch contactSearch,
                               string title)
        {
            InitializeComponent();
            Title = title;
            this.contactSearch = contactSearch;
            this.Items = Items;

            // This page hides its navigation bar, and on iOS the grid is moved down 20 units.
            if (Device.RuntimePlatform == Device.iOS)
            {
                MainGrid.Margin = new Thickness(0, 20, 0, 0);
            }

            NavigationPage.SetHasNavigationBar(this, false);

            IsCreateGroup = (TabbedPage = tabbedPage) is object;
            StartUp(IsCreateGroup);

            // The callback loads one page of results for the typed text, starting again at page 1
            // when ResetPageIndex is true; cancelling pops this page.
            CustomRenderers.SearchBar bar = new CustomRenderers.SearchBar(Items, SearchResultItems, MainList, (text, ResetPageIndex) => {
                return LoadData(DirectionEnum.Bottom, text, ResetPageIndex);
            }, () => Navigation.PopAsync());
            bar.SwitchToOriginalList += () => SearchText = null;

            this.Appearing += (s, e) =>
            {
                bar.SearchEntryView.Focus();
            };
            MainGrid.Children.Add(
                bar.Content,
                0,
                0
            );
            // Carries on from the page the source list had reached: if it had loaded 3 pages, the
            // next empty-text load here requests page 4. Before its first load there is none yet.
            PageIndex = contactSearch?.PageIndex ?? 0;
            // A non-empty copy is shown as it is; only an empty one triggers a first load.
            IsFirstTime = !Items.Any();
        }


        /// <summary>
        /// Binds the list to Items, attaches the paging and selection handlers and sets the page as
        /// its own binding context, which the Busy bindings below need.
        /// </summary>
        void StartUp(bool IsGroupView)
        {
            IsCreateGroup = IsGroupView;
            SearchResultItems = new ObservableCollection<ContactDetailModel>();

            MainList.ItemsSource = Items;
            MainList.ItemAppearing += MainList_ItemAppearing;
            if (Device.RuntimePlatform == Device.iOS)
            {
                CustomActivityIndicator customActivity = new CustomActivityIndicator();
                // iOS shows an overlay spinner bound to Busy; other platforms bind the list's
                // pull-to-refresh spinner to Busy instead.
                customActivity.SetBinding(VisualElement.IsVisibleProperty, "Busy");
                MainGrid.Children.Add(customActivity);

                Grid.SetRowSpan(customActivity, 3);
            }

            else
            {
                MainList.SetBinding(ListView.IsRefreshingProperty, nameof(Busy));
            }
            if (IsGroupView)
            {
                // In group mode row 1 holds the tabbed page's view of the selected contacts.
                var control = TabbedPage?.GetSelectedContactsView();
                MainGrid.Children.Add(
                    control,
                    0,
                    1
                );
                MainList.ItemSelected += MainList_ItemSelectedForGroup;

                // The arrow shows (state NewGroup) while at least one contact is selected and
                // hides (NormalList) when none is; it changes only when the collection changes, so
                // it starts hidden.
                TabbedPage.SelectedContacts.CollectionChanged += (s, e) =>
                {
                    string state = TabbedPage.SelectedContacts.Any() ? "NewGroup" : "NormalList";
                    VisualStateManager.GoToState(RightArrowImage, state);
                };
            }
            else
            {
                MainList.ItemSelected += MainList_ItemSelected;
            }




            BindingContext = this;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (IsFirstTime)
            {
                Busy = true;

                // The location lookup continues off the UI thread, so the city is stored and the
                // load started back on the main thread; Busy was already set so the spinner covers
                // the lookup.
                if (Title == "Near By")
                {
                    GeneralMethods.GetLocation()
                                  .ContinueWith((Task<string> t) =>
                                  {
                                      Device.BeginInvokeOnMainThread(() =>
                                      {
                                          CurrentCityName = t.Result;

                                          LoadData(DirectionEnum.Top, ResetPage: true);
                                      });
                                  });
                }

                else if (Title.Equals("Blocked contacts"))
                {
                    // Same reset load as below, plus clearing the iOS refresh flag.
                    RefreshData();
                }

                else
                {
                    LoadData(DirectionEnum.Top, ResetPage: true);
                }



                // Cleared at once, since the load is not awaited here.
                IsFirstTime = false;
            }

            // Runs on every appearance so rows reflect selections made on other tabs.
            ItemSelectionChecker();
        }

        private async void MainList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem is ContactDetailModel m)
            {
                await Navigation.PushAsync(new ConversationPage(m.ContactName, m.ImageUrl, m.ContactId));
                (sender as ListView).SelectedItem = null;
                IsFirstTime = true;
            }

        }

        #region ModelProperty
        public bool Busy
        {
            get
            {
                return _Busy;
            }
            set
            {
                _Busy = value;
                // Raised on the main thread because LoadData can set Busy after an await on
                // another thread.
                Device.BeginInvokeOnMainThread(() => OnPropertyChanged(nameof(Busy)));
            }
        }



        public ObservableCollection<ContactDetailModel> Items
        {
            get;
            set;
        }

        /// <summary>
        /// Filled by LoadData only when search text is given; the search bar gets it together with
        /// the list.
        /// </summary>
        ObservableCollection<ContactDetailModel> SearchResultItems { get; set; }
        #endregion



        void RefreshData()
        {
            LoadData(DirectionEnum.Top, null, true);

            if (Device.RuntimePlatform == Device.iOS)
                MainList.IsRefreshing = false;
        }

        /// <summary>
        /// Each counter holds the last page requested for its collection.
        /// </summary>
        int PageIndex = 0, SearchedPageIndex = 0;
        async Task LoadData(DirectionEnum Direction = DirectionEnum.Bottom, string SearchText = null, bool ResetPage = false)
        {
            try
            {
                if (contactSearch == null)
                {
                    contactSearch = new ContactSearch
                    {
                        Sectors = SelectedSector,
                        ContactName = SearchText,
                        OrgName = SelectedOrg,
                        City = CurrentCityName,
                        IsBlocked = IsBlocked
                    };
                }
                // Empty text pages through Items with PageIndex; any text pages through
                // SearchResultItems with SearchedPageIndex.
                var SearchTextEmpty = string.IsNullOrEmpty(SearchText);
                this.SearchText = SearchText;
                ObservableCollection<ContactDetailModel> target;

                if (SearchTextEmpty)
                {
                    target = Items;
                    if (ResetPage)
                    {
                        PageIndex = 0;
                        target?.Clear();
                    }
                    // Pre-increment: after a reset the counter is 0, so page 1 is requested.
                    contactSearch.PageIndex = ++PageIndex;
                }
                else
                {
                    target = SearchResultItems;
                    if (ResetPage)
                    {
                        SearchedPageIndex = 0;
                        target?.Clear();
                    }
                    contactSearch.PageIndex = ++SearchedPageIndex;
                }

                // Overwritten on every call, so one contactSearch serves both plain and searched
                // loads.
                contactSearch.ContactName = SearchText;
                Task<List<ContactDetailModel>> request;

                // Favourites are requested by page number only; the other filters do not apply.
                if (Title == "Favourites")
                    request = ApiCalls.GetContactShortListData(contactSearch.PageIndex);
                else
                {
                    request = ApiCalls.GetContactData(contactSearch);
                }

                // While Busy is true, MainList_ItemAppearing does not request another page.
                Busy = true;
                var result = await request;
                Busy = false;
                // An empty or null page rolls the counter back, so the same page is asked for next
                // time: PageIndex 3 requests page 4, gets nothing and returns to 3.
                if (result == null || result.Count < 1)
                {
                    if (SearchTextEmpty)
                        PageIndex--;
                    else
                        SearchedPageIndex--;

                    GeneralMethods.ApplyNoRecord(target, MainList);
                    return;
                }

                // After a reset the collection is empty, so even Top ends up appending.
                if (Direction == DirectionEnum.Top)
                {
                    AddOrInsertInCollection(target, result, true);
                }
                else
                {
                    AddOrInsertInCollection(target, result, false);
                }

            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
        }

        /// <summary>
        /// Top inserts keep the page's order: result [a, b] into [x, y] gives [a, b, x, y]; an
        /// empty collection is always appended to. Afterwards every row is renumbered from 0, and
        /// MainList_ItemAppearing uses that Index to detect the last row.
        /// </summary>
        public void AddOrInsertInCollection(ObservableCollection<ContactDetailModel> collection, List<ContactDetailModel> result, bool IsInsert, bool FromPostAdd = false)
        {
            try
            {
                if (IsInsert && collection.Any())
                {

                    var InsertIndex = 0;
                    foreach (var item in result)
                    {
                        collection.Insert(InsertIndex++, item);
                    };

                    if (FromPostAdd && collection.Any())
                    {
                        // Scrolls to the first row only when FromPostAdd is set.
                        MainList.ScrollTo(collection.FirstOrDefault(), position: ScrollToPosition.Start, animated: false);
                    }

                }
                else
                {
                    var IsNewPage = !collection.Any();
                    foreach (var item in result)
                    {
                        collection.Add(item);
                    };

                }

                for (int i = 0; i < collection.Count; i++)
                {
                    collection[i].Index = i;
                }
                GeneralMethods.ApplyNoRecord(collection, MainList);
            }
            catch (Exception e)
            {
                AppCenterMethods.TrackError(e);
            }
        }


        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            Navigation.PushAsync(new EditPostPage(null));

        }

        private void NextClicked(object sender, EventArgs e)
        {
            // Passes a snapshot list of the selected contacts; the callback removes the tabbed
            // page from the navigation stack.
            Navigation.PushAsync(new NewGroupPage(TabbedPage.SelectedContacts?.ToList(), () => Navigation.RemovePage(TabbedPage)));
        }



        private void MainList_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            // With 20 rows indexed 0 to 19, LastIndex is 19.
            int LastIndex = string.IsNullOrEmpty(SearchText) ? Items.Count - 1 : SearchResultItems.Count - 1;

            var item = e.Item as ContactDetailModel;

            CheckForSelectedItemForGroup(item);



            // Only the last row triggers a load, and only when none is running; the next page is
            // appended.
            if (item.Index == LastIndex && !Busy)
            {
                LoadData(DirectionEnum.Bottom, SearchText);
            }

        }

        /// <summary>
        /// Toggles the contact in the shared selection and flips its own flag, then clears the
        /// list's selection so a second tap on the row toggles it back.
        /// </summary>
        private void MainList_ItemSelectedForGroup(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem is ContactDetailModel m)
            {
                TabbedPage?.SelectedContacts.AddOrRemoveItem(m);
                m.IsSelected = !m.IsSelected;
                MainList.SelectedItem = null;
            }
        }

        /// <summary>
        /// Rows are re-marked as they appear because the shared selection may have changed
        /// elsewhere.
        /// </summary>
        void CheckForSelectedItemForGroup(ContactDetailModel item)
        {
            if (IsCreateGroup)
            {
                item.IsSelected = TabbedPage.SelectedContacts.IsItemPresentInCollection(item);
            }
        }

        private void ItemSelectionChecker()
        {
            if (IsCreateGroup)
            {
                // The scan runs on a worker thread and the flags are set on the main thread
                // because rows bind to them; rows are only marked, never unmarked, here.
                Task.Run(() =>
                {
                    List<int> selectedIndexes = new List<int>();

                    for (var i = 0; i < Items.Count; i++)
                    {
                        if (TabbedPage.SelectedContacts.IsItemPresentInCollection(Items[i]))
                        {
                            selectedIndexes.Add(i);
                        }
                    }

                    if (selectedIndexes.Any())
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            selectedIndexes.ForEach(x =>
                            {
                                Items[x].IsSelected = true;
                            });
                        });
                    }
                });


            }
        }

    }
}
