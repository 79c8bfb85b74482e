/*
 * Shows a paged, searchable list of event delegates, with the layout built in code, and lets the
 * user bookmark delegates, open profiles, view meeting times and project opportunities, send
 * meeting requests and download a PDF for a chosen set. Each reload follows one path: a handler
 * resets LastPageIndex to 0, changes ApiParameter (search term or bookmark filter), then calls
 * ResetList and StartLoadingDataAsync, after which the list pulls pages from GetList. GetList
 * fetches each page through ApiCalls, records TotalCount and applies Select All to the new rows;
 * LoadingChanged then updates the indicator, the count label and the empty-list message. Selection
 * lives in each row item's IsSelected plus the page-wide IsSelectedForAll flag, and GetSelectedIds
 * turns both into the id list sent with a download. Each row is built by MasterCardItemTemplate,
 * which wires its taps back to handlers on this page.
 */
using ConclaveApp.B2B.Delegates.Model;
using ConclaveApp.B2B.Views;
using ConclaveApp.CommonUtilities;
using ConclaveApp.CustomRenderers;
using ConclaveApp.Delegates;
using ConclaveApp.Delegates.Models;
using ConclaveApp.Helpers;
using ConclaveApp.Views;
using Newtonsoft.Json;
using Plugin.FilePicker;
using Plugin.FilePicker.Abstractions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.Http;
using ElraLix.Delegates.Views;
using Rg.Plugins.Popup.Extensions;
using ConclaveApp.Helpers.Converters;
using Xamarin.Forms.Internals;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using CachedImage = FFImageLoading.Forms.CachedImage;
using CheckBox = Xamarin.Forms.CheckBox;
using IndexedListView = PagingList.IndexedListView;
using SearchBar = Xamarin.Forms.SearchBar;

namespace ConclaveApp.Delegates.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DelegatesPage : BaseContentPage
    {
        /// <summary>
        /// Only indexes 0 and 1 are read: index 0 feeds btnProfile and the warning for a download
        /// with an empty CallFor, and index 1 feeds btnList and the warning for "Profile".
        /// </summary>
        List<BtnList> _buttons;
        public Command<DelegatesModel> SendMeetingRequestCommand { get; }

        /// <summary>
        /// Also passed to DelegateProfilePage, so the profile page gets the same bookmark setting
        /// as this list.
        /// </summary>
        bool _isMeetingBookmarkVisible = true;

        /// <summary>
        /// btnLists needs at least two entries, or the [0] and [1] reads below throw. The passed
        /// ApiParameterModel is kept by reference and changed in place, so the caller sees the new
        /// tab, date, attendance and bookmark values.
        /// </summary>
        public DelegatesPage(int tabId, List<BtnList> btnLists, ApiParameterModel apiParameterModel, bool showBookmarked = false, bool? attendanceType = null, string eventDate = null, bool bookmarkOption = true)
        {
            // Creates every control field, which must happen before the lines below touch them.
            InitializeComponent();
         
            this.ToolbarItems.Clear();

            // One flag both hides the bookmark filter row and is kept for the profile page.
            _isMeetingBookmarkVisible = BookmarkedCheckBox.IsVisible = bookmarkOption;

            // May be null; the ApiParameter getter then creates a model carrying
            // CommonData.EventId.
            _apiParameter = apiParameterModel;

            _buttons = btnLists;

            ApiParameter.ParticipantTypeId = tabId;

            ApiParameter.EventDate = eventDate;

            ApiParameter.AttedanceType = attendanceType;

            // IsShortList is the bookmark filter sent to the server, and BookmarkedCheck mirrors
            // it for the empty-list message.
            IsBookMask = BookmarkedCheck = ApiParameter.IsShortList = showBookmarked;

            BookMarkChecBox.Source = showBookmarked ? "bookmark3.png" : "bookmark2.png";

            if (showBookmarked)
                BookmarkCheckBox.Text = "Showing bookmarked delegate\n(Tap again for all delegate)";

            // Going through SearchFor copies the starting name into Country and Sector too; a Name
            // of "kenya" makes all three "kenya".
            MainSearchBar.Text = SearchFor = ApiParameter.Name;

            SendMeetingRequestCommand = new Command<DelegatesModel>(async delegateModel => await SendMeetingRequest(delegateModel));

            // Each frame's IsActive and ButtonText bindings resolve against its own BtnList entry.
            btnProfile.BindingContext = btnLists[0];

            btnList.BindingContext = btnLists[1];

            // The header (total, Select All) and the download buttons show when the server offers a button.
            stkButton.IsVisible = ((View)MainListView.Header).IsVisible = btnLists.Any(x => x.IsActive);

            // Pull-to-refresh clears the spinner at once, because the list's LoadingChanged
            // handler drives the page's own indicator instead.
            MainListView.RefreshCommand = new Command(() =>
            {
                LastPageIndex = 0;

                // With attendanceType true, the search text and the selection survive a refresh;
                // only the paging restarts.
                if (attendanceType == true)
                {
                    MainListView.IsRefreshing = false;

                    MainListView.ResetList();

                    MainListView.StartLoadingDataAsync();

                    return;
                }

                MainListView.IsRefreshing = false;

                // Set directly because the Select All box may already be unticked while the flag
                // is still true (a row untick clears the box without touching the flag), and then
                // unticking it again raises no event.
                IsSelectedForAll = false;

                SearchFor = string.Empty;

                MainSearchBar.Text = string.Empty;

                chkSelectAll.IsChecked = false;

                MainListView.ResetList();

                MainListView.StartLoadingDataAsync();
            });


            // The event argument is true while a page is loading and false once loading stops.
            MainListView.LoadingChanged += (s, e) =>
            {
                Indicator.IsVisible = e;


                string _Message = BookmarkedCheck ? "No bookmarked delegate found" : "No record found";


                if (!e)
                {
                    // Runs only when loading stops, with a message that depends on whether the
                    // bookmark filter is on.
                    MainListView.IndexedItemsSource.ApplyNoRecord(MainListView, "NoRecord.png", _Message);
                }

                // Select All needs at least two delegates; with TotalCount 1 only "Total Delegates
                // (1)" shows, and with 0 the count label hides too.
                StkSelect.IsVisible = TotalCount > 1;

                Totle.Text = $"Total Delegates ({TotalCount})";

                Totle.IsVisible = TotalCount != 0;
            };


            // The list calls GetList with a page index every time it wants more rows.
            MainListView.ItemSourceFunc += GetList;

            MainListView.StartLoadingDataAsync();

        }


        /// <summary>
        /// A tap on the send-request icon navigates only when the row's IsSended is true; otherwise
        /// it finishes at once and nothing happens.
        /// </summary>
        private Task SendMeetingRequest(DelegatesModel baseDelegateModel)
        {
            if (baseDelegateModel.IsSended)
                return Navigation.PushAsync(new SendMeetingRequestPage(baseDelegateModel));
            else
                return Task.CompletedTask;
        }


        #region Pagination




        /// <summary>
        /// Backing store for ApiParameter; the getter fills it lazily when it is null.
        /// </summary>
        ApiParameterModel _apiParameter { get; set; }
        public ApiParameterModel ApiParameter
        {
            get
            {
                return _apiParameter ?? (_apiParameter = new ApiParameterModel { EventId = CommonData.EventId });
            }
            set
            {
                _apiParameter = value;
            }
        }

        string searchFor;
        /// <summary>
        /// One search box filters by name, country or sector: setting it writes the same term to
        /// all three ApiParameter fields.
        /// </summary>
        public string SearchFor
        {
            get => searchFor;
            set => ApiParameter.Name = ApiParameter.Country = ApiParameter.Sector = searchFor = value;
        }

        /// <summary>
        /// Set by GetList from each fetched page's ListCount and read by LoadingChanged.
        /// </summary>
        int TotalCount;


        private async void MainListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                if (e.SelectedItem is DelegatesModel _delegatesmodel)
                {
                    Indicator.IsVisible = true;

                    // Clearing the selection lets the same row be tapped again; the ItemSelected
                    // event this raises carries null and fails the pattern check above.
                    MainListView.SelectedItem = null;
                    await Navigation.PushAsync(new DelegateProfilePage(_delegatesmodel.RegId, _isMeetingBookmarkVisible));
                    Indicator.IsVisible = false;

                }

            }
            catch (Exception ex)
            {
                ex.TrackError();
            }
        }

        /// <summary>
        /// An empty CallFor makes DownloadPDF pick the warning from _buttons[0].
        /// </summary>
        void DownloadClickEvent(object sender, EventArgs e)
        {
            DownloadPDF(string.Empty);
        }
        /// <summary>
        /// Only a cleared box triggers a reload here; typed text is searched only when the search
        /// button is pressed.
        /// </summary>
        private void MainSearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {

            if (string.IsNullOrWhiteSpace(MainSearchBar.Text))
            {
                // Unticking raises SelectAllCheckChanged when the box was ticked, which also
                // clears IsSelectedForAll and the loaded rows' ticks.
                chkSelectAll.IsChecked = false;

                SearchFor = null;

                LastPageIndex = 0;

                MainListView.ResetList();

                MainListView.StartLoadingDataAsync();
            }
        }

        private void SearchBar_SearchButtonPressed(object sender, EventArgs e)
        {
            try
            {
                LastPageIndex = 0;

                // The term is lower-cased before it is stored, and a null Text throws here and is
                // logged by the catch.
                SearchFor = MainSearchBar.Text.ToLower();

                MainListView.ResetList();

                MainListView.StartLoadingDataAsync();
            }
            catch (Exception ex)
            {
                ex.TrackError();
            }
        }

        #endregion

        //getAll Delagtes For the PDF
        private void ListPdf_Clicked(object sender, EventArgs e)
        {
            DownloadPDF("Profile");
        }

        /// <summary>
        /// CallFor is compared case-insensitively against "profile" to choose which button's
        /// warning text applies.
        /// </summary>
        public async void DownloadPDF(string CallFor)
        {
            // The ids are gathered before the try block, so a failure here is not caught below.
            List<string> selectedIds = await GetSelectedIds();

            var warningAlert = CallFor.ToLower() == "profile" ? _buttons[1].WarningAlert : _buttons[0].WarningAlert;


            try
            {
                // A result of just ["All"] counts as a selection, so a Select All with no
                // exclusions still downloads.
                if (selectedIds != null && selectedIds.Count > 0)
                {
                    // The current search term goes along with the ids, participant type and
                    // CallFor.
                    var pdfLink = await ApiCalls.DownloadDelegateDataPdf(CommonData.EventId, ApiParameter.ParticipantTypeId.ToString(), selectedIds.ToArray(), CallFor, "app", SearchFor);

                    if (!string.IsNullOrEmpty(pdfLink))
                    {
                        // The millisecond count (0 to 999) is glued in front of the link before
                        // GetFileName keeps only the text after the last separator; a link ending
                        // in /list.pdf gives the name list.pdf.
                        await GeneralMethods.DownloadFileUsingNative(pdfLink, Path.GetFileName(DateTime.Now.Millisecond + pdfLink));
                    }
                }
                else
                {
                    // Shown when no row is ticked and Select All is off.
                    await App.Current.MainPage.DisplayAlert("", warningAlert, "ok");
                }
            }
            catch (Exception ex)
            {
                ex.TrackError();
            }
        }

        /// <summary>
        /// Index of the last page fetched; every reload sets it back to 0 so the next requested
        /// index differs from it.
        /// </summary>
        int LastPageIndex = 0;

        /// <summary>
        /// A request for the same index as the last fetch returns null without calling the API.
        /// Otherwise the page is fetched synchronously, its rows are pre-ticked if Select All is
        /// on, and TotalCount takes the server's total.
        /// </summary>
        List<DelegatesModel> GetList(int pageIndex, System.Threading.CancellationTokenSource token)
        {
            if (LastPageIndex != pageIndex)
            {
                ApiParameter.PageIndex = LastPageIndex = pageIndex;

                DelegateMainModelApp page = ApiCalls.GetDelegateData(ApiParameter);

                if (IsSelectedForAll)
                {
                    // Rows arriving after Select All was ticked come in ticked, so the flag covers
                    // pages that were not loaded yet.
                    page.B2BdelegateModelApp.ForEach(x => x.IsSelected = IsSelectedForAll);
                }

                TotalCount = page.ListCount;

                return page.B2BdelegateModelApp;
            }

            return null;
        }

        /// <summary>
        /// Touches only rows already loaded; later pages take the flag in GetList.
        /// </summary>
        async Task ApplyCheck(bool IsChecked)
        {
            var list = await Task.Run(
            () => MainListView.IndexedItemsSource.Cast<DelegatesModel>().ToList()
            );

            list.ForEach(x => x.IsSelected = IsChecked);
        }

        /// <summary>
        /// Stays true after a single row is unticked, because Checkbox_IsCheckedChanged clears the
        /// box without raising its event.
        /// </summary>
        bool IsSelectedForAll = false;

        /// <summary>
        /// Marker sent first in the id list to mean every delegate except the ids that follow.
        /// </summary>
        const string AllIdText = "All";
        /// <summary>
        /// With Select All on, the list holds "All" and then the unticked rows as exclusions; with
        /// it off, just the ticked rows. Unticking RegIds 12 and 40 under Select All gives
        /// ["All","12","40"], while ticking only 7 without it gives ["7"].
        /// </summary>
        Task<List<string>> GetSelectedIds()
        {
            return Task.Run(() =>
            {
                List<string> ids = new List<string>();

                var items = MainListView.IndexedItemsSource.Cast<DelegatesModel>();

                if (IsSelectedForAll)
                {
                    ids.Add(AllIdText);
                }

                foreach (var item in items.Where(x => x.IsSelected != IsSelectedForAll))
                {
                    ids.Add(item.RegId.ToString());
                }

                return ids;
            });
        }

        /// <summary>
        /// Handles every row's box; on an untick it clears the header box without running
        /// SelectAllCheckChanged, so IsSelectedForAll keeps its value and the untick becomes an
        /// exclusion.
        /// </summary>
        private void Checkbox_IsCheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            try
            {
                if (!e.Value)
                {
                    chkSelectAll.ChangeCheckboxWithoutRaisingEvent(SelectAllCheckChanged, false);
                }
            }
            catch (Exception ex)
            {
                ex.TrackError();
            }
        }

        /// <summary>
        /// Records the page-wide flag first, then ticks or unticks every loaded row.
        /// </summary>
        private async void SelectAllCheckChanged(object sender, CheckedChangedEventArgs e)
        {
            try
            {
                Indicator.IsVisible = true;

                IsSelectedForAll = e.Value;

                await ApplyCheck(e.Value);
            }
            catch (Exception ex)
            {
                ex.TrackError();
            }
            finally
            {
                Indicator.IsVisible = false;
            }
        }

        bool IsBookMask;

        /// <summary>
        /// Mirrors ApiParameter.IsShortList; chooses between the bookmark and plain "no record"
        /// messages.
        /// </summary>
        bool BookmarkedCheck;
        /// <summary>
        /// The sender is the row's bookmark image, and the row item is read from that image's
        /// BindingContext.
        /// </summary>
        private async void Bookmark_Tapped(object sender, EventArgs e)//booKMask
        {
            var bookmarkImage = sender as StorageImage;

            var data = bookmarkImage.BindingContext as DelegatesModel;
            if (data != null)
            {
                // The local flag flips before the server call, and the 1 or 0 sent comes from the
                // new value.
                data.IsBookmarked = !data.IsBookmarked;

                await ApiCalls.BookMarkDelegate(data.RegId, data.IsBookmarked ? 1 : 0, Convert.ToString(CommonData.EventId));

                // The icon is set here directly from the new flag.
                bookmarkImage.Source = data.IsBookmarked ? "bookmark3.png" : "bookmark2.png";

                // Only adding a bookmark shows a message; removing one is silent.
                if (data.IsBookmarked)
                {
                    AlertMessages.ShowAlert("Delegate has been bookmarked.");
                }
            }
            else
            {
                await App.Current.MainPage.DisplayAlert("", "Somthing went wrong", "ok");
            }
        }

        /// <summary>
        /// Fetches the delegate's meeting attendance times by RegId and shows them in a popup.
        /// </summary>
        private async void FlagClicked(object sender, EventArgs e)
        {
            try
            {
                if ((sender is View view) && view.BindingContext is DelegatesModel data)
                {
                    var result = await NewClient.GetDataAsync<List<MeetingTimeModel>>($"Attendance/GetMeetingAttendanceTime?UserId={data.RegId}");

                    await Navigation.PushPopupAsync(new DelegateMeetingList(result));
                }
            }
            catch (Exception ex)
            {
                ex.TrackError();
            }
            finally
            {
                Indicator.IsVisible = false;
            }

        }

        /// <summary>
        /// Nothing loads through this override; data arrives through the list's ItemSourceFunc
        /// wired in the constructor.
        /// </summary>
        protected override Task LoadDataAsync()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Opens the project opportunities tab for the tapped delegate's RegId.
        /// </summary>
        private async void ProjectCountClicked(object sender, EventArgs e)
        {
            try
            {
                if ((sender is View view) && view.BindingContext is DelegatesModel data)
                {
                    await Navigation.PushAsync(new ProjectOpportunitiesTab(true, data.RegId) { Title = "Project Opportunities" }).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                ex.TrackError();
            }
        }

        /// <summary>
        /// Wired to a tap on the whole search area; each tap toggles the bookmark filter and
        /// reloads from the first page.
        /// </summary>
        private void BookmarkFilter_Tapped(object sender, EventArgs e)
        {
            try
            {
                LastPageIndex = 0;

                // BookmarkedCheck and IsShortList are flipped together so the request and the
                // empty message agree.
                BookmarkedCheck = ApiParameter.IsShortList = !BookmarkedCheck;

                BookMarkChecBox.Source = ApiParameter.IsShortList ? "bookmark3.png" : "bookmark2.png";

                BookmarkCheckBox.Text = BookmarkedCheck ? "Showing bookmarked delegate\n(Tap again for all delegate)" : "Tap here for bookmarked delegate";

                MainListView.ResetList();

                MainListView.StartLoadingDataAsync();
            }
            catch (Exception ex)
            {
                ex.TrackError();
            }
        }

        //Controls
        private SearchBar MainSearchBar;
        /// <summary>
        /// Row holding the bookmark filter icon and its label; hidden when bookmarkOption is false.
        /// </summary>
        private StackLayout BookmarkedCheckBox;
        private StorageImage BookMarkChecBox;
        private Label BookmarkCheckBox;
        private IndexedListView MainListView;
        private Label Totle;
        private StackLayout StkSelect;
        private Label selectText;
        private CheckBox chkSelectAll;
        private StackLayout stkButton;
        private Frame btnProfile;
        private Frame btnList;
        private CustomActivityIndicator Indicator;

        /// <summary>
        /// Reads the application dictionary only, so the converters and DetailLableStyle added to
        /// the page's Resources are not found here; row code uses FindResource for those.
        /// </summary>
        private static T GetAppResource<T>(string key)
        {
            // Throws if the key is absent from the app resources or holds a different type.
            return (T)Application.Current.Resources[key];
        }

        /// <summary>
        /// The busy indicator is added last and spans all four rows, so it draws over the whole
        /// page.
        /// </summary>
        private void InitializeComponent()
        {
            //Resources
            Resources = new ResourceDictionary();
            Resources.Add("stringToBoolenConverter", new StringToBooleanConverter());
            Resources.Add("invertBoolenConverter", new InvertBooleanConverter());
            Resources.Add("texttoUpperConverter", new TextToUpperCaseConverter());
            Resources.Add("trueToBindConverter", new TrueToBindConverter());

            var detailLabelStyle = new Style(typeof(Label))
            {
                BasedOn = GetAppResource<Style>("LabelIsVisibleBehaviorStyleOneTime")
            };
            detailLabelStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand });
            detailLabelStyle.Setters.Add(new Setter { Property = Label.LineBreakModeProperty, Value = LineBreakMode.TailTruncation });
            Resources.Add("DetailLableStyle", detailLabelStyle);

            var masterCardTemplate = new DataTemplate(LoadMasterCardTemplate);
            Resources.Add("MasterCardTemplate", masterCardTemplate);

            //Main grid
            var mainGrid = new Grid { RowSpacing = 0 };
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            //Search area
            var searchLayout = new StackLayout
            {
                BackgroundColor = GetAppResource<Color>("lightgray")
            };
            Grid.SetRow(searchLayout, 0);
            var searchLayoutTap = new TapGestureRecognizer();
            searchLayoutTap.Tapped += BookmarkFilter_Tapped;
            searchLayout.GestureRecognizers.Add(searchLayoutTap);

            MainSearchBar = new SearchBar
            {
                BackgroundColor = GetAppResource<Color>("lightgray"),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(SearchBar)),
                Placeholder = "Search (Name/Country/Sector)",
                PlaceholderColor = GetAppResource<Color>("MainColor"),
                TextColor = GetAppResource<Color>("MainColor")
            };
            MainSearchBar.SearchButtonPressed += SearchBar_SearchButtonPressed;
            MainSearchBar.TextChanged += MainSearchBar_TextChanged;
            searchLayout.Children.Add(MainSearchBar);

            BookmarkedCheckBox = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Start,
                IsVisible = true,
                Orientation = StackOrientation.Horizontal,
                Spacing = 5,
                Margin = new Thickness(10, 0, 10, 5)
            };

            BookMarkChecBox = new StorageImage { VerticalOptions = LayoutOptions.Center };
            BookMarkChecBox.SetValue(StorageImage.SourceProperty, new CustomImageConverter().ConvertFromInvariantString("bookmark2.png"));
            BookmarkedCheckBox.Children.Add(BookMarkChecBox);

            BookmarkCheckBox = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                Text = "Tap here for bookmarked delegate",
                VerticalOptions = LayoutOptions.Center
            };
            BookmarkedCheckBox.Children.Add(BookmarkCheckBox);

            searchLayout.Children.Add(BookmarkedCheckBox);
            mainGrid.Children.Add(searchLayout);

            //List
            MainListView = new IndexedListView
            {
                HasUnevenRows = true,
                IsPullToRefreshEnabled = true,
                ItemTemplate = masterCardTemplate
            };
            Grid.SetRow(MainListView, 2);
            MainListView.SetBinding(ListView.IsRefreshingProperty, new Binding("IsBusy", source: this));
            MainListView.ItemSelected += MainListView_ItemSelected;

            var headerLayout = new StackLayout
            {
                Padding = new Thickness(20, 10, 20, 5),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
                Orientation = StackOrientation.Horizontal
            };

            Totle = new Label
            {
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Center
            };
            headerLayout.Children.Add(Totle);

            StkSelect = new StackLayout
            {
                HorizontalOptions = LayoutOptions.End,
                IsVisible = false,
                Orientation = StackOrientation.Horizontal
            };

            selectText = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Text = "Select All",
                TextColor = GetAppResource<Color>("gray"),
                VerticalOptions = LayoutOptions.Center
            };
            StkSelect.Children.Add(selectText);

            chkSelectAll = new CheckBox
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.End
            };
            chkSelectAll.CheckedChanged += SelectAllCheckChanged;
            StkSelect.Children.Add(chkSelectAll);

            headerLayout.Children.Add(StkSelect);
            MainListView.Header = headerLayout;
            mainGrid.Children.Add(MainListView);

            //Buttons
            stkButton = new StackLayout
            {
                Padding = new Thickness(10, 0, 10, 10),
                BackgroundColor = Color.Transparent,
                IsVisible = false,
                Orientation = StackOrientation.Horizontal,
                Spacing = 10
            };
            Grid.SetRow(stkButton, 3);

            btnProfile = new Frame
            {
                Padding = new Thickness(5),
                BackgroundColor = GetAppResource<Color>("MainColor"),
                CornerRadius = 3,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            btnProfile.SetBinding(VisualElement.IsVisibleProperty, "IsActive");
            var profileTap = new TapGestureRecognizer();
            profileTap.Tapped += DownloadClickEvent;
            btnProfile.GestureRecognizers.Add(profileTap);

            var profileContent = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Horizontal
            };
            var profileImage = new StorageImage
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            profileImage.SetValue(StorageImage.SourceProperty, new CustomImageConverter().ConvertFromInvariantString("WhiteDownload.png"));
            profileContent.Children.Add(profileImage);
            var profileLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Center,
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center
            };
            profileLabel.SetBinding(Label.TextProperty, "ButtonText");
            profileContent.Children.Add(profileLabel);
            btnProfile.Content = profileContent;
            stkButton.Children.Add(btnProfile);

            btnList = new Frame
            {
                Padding = new Thickness(5),
                BackgroundColor = GetAppResource<Color>("MainColor"),
                CornerRadius = 3,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            btnList.SetBinding(VisualElement.IsVisibleProperty, "IsActive");
            var listTap = new TapGestureRecognizer();
            listTap.Tapped += ListPdf_Clicked;
            btnList.GestureRecognizers.Add(listTap);

            var listContent = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Horizontal
            };
            var listImage = new StorageImage
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            listImage.SetValue(StorageImage.SourceProperty, new CustomImageConverter().ConvertFromInvariantString("WhiteDownload.png"));
            listContent.Children.Add(listImage);
            var listLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Center,
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center
            };
            listLabel.SetBinding(Label.TextProperty, "ButtonText");
            listContent.Children.Add(listLabel);
            btnList.Content = listContent;
            stkButton.Children.Add(btnList);

            mainGrid.Children.Add(stkButton);

            //Busy indicator
            Indicator = new CustomActivityIndicator { IsVisible = false };
            Grid.SetRowSpan(Indicator, 4);
            mainGrid.Children.Add(Indicator);

            Content = mainGrid;
        }

        /// <summary>
        /// Runs once for each cell the list creates, giving each a fresh builder whose only
        /// resource parent is this page.
        /// </summary>
        private object LoadMasterCardTemplate() => new MasterCardItemTemplate { root = this, parentValues = new object[] { this } }.LoadDataTemplate();

        private sealed partial class MasterCardItemTemplate 
        {
            /// <summary>
            /// Page that owns the row handlers and the button visibility that row checkboxes copy.
            /// </summary>
            internal DelegatesPage root;
            /// <summary>
            /// Searched in order by FindResource before the application resources.
            /// </summary>
            internal object[] parentValues;

            /// <summary>
            /// Builds one ViewCell: photo with attendance badge and meeting icons in column 0,
            /// detail labels in column 1, and flag, project count and select box sharing column 2.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var cell = new ViewCell();
                // Each row gets its own name scope, so the names registered below can repeat in
                // every row without clashing.
                var nameScope = new NameScope();
                NameScope.SetNameScope(cell, nameScope);

                var bookmarkImage = new StorageImage();
                var sendRequestImage = new StorageImage();
                ((INameScope)nameScope).RegisterName("Bookmark", bookmarkImage);
                // An existing StyleId is kept; it falls back to the registered name only when
                // unset.
                if (bookmarkImage.StyleId == null)
                {
                    bookmarkImage.StyleId = "Bookmark";
                }
                ((INameScope)nameScope).RegisterName("BookmarkStorageImage", sendRequestImage);
                if (sendRequestImage.StyleId == null)
                {
                    sendRequestImage.StyleId = "BookmarkStorageImage";
                }

                var grid = new Grid
                {
                    Padding = new Thickness(10),
                    ColumnSpacing = 10,
                    RowSpacing = 1
                };
                // Column 0 is 60 wide to match the photo, column 1 takes the remaining width, and
                // column 2 sizes to the flag and project count that share it.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                var photoStack = new StackLayout { Spacing = 5 };
                Grid.SetColumn(photoStack, 0);

                // The placeholder shows while the photo loads and when it fails, and the circle
                // transformation crops it round.
                var photoImage = new CachedImage
                {
                    Aspect = Aspect.AspectFit,
                    ErrorPlaceholder = "Person.png",
                    HeightRequest = 60,
                    HorizontalOptions = LayoutOptions.Center,
                    LoadingPlaceholder = "Person.png",
                    WidthRequest = 60
                };
                photoImage.SetBinding(CachedImage.SourceProperty, "ImageLink");
                photoImage.Transformations.Add(new CircleTransformation());

                var photoGrid = new Grid();
                photoGrid.Children.Add(photoImage);

                // Added after the photo in the same grid cell, so the badge draws over its
                // top-left corner.
                var attendingImage = new CachedImage
                {
                    HorizontalOptions = LayoutOptions.Start,
                    Source = "blinkgreen.gif",
                    VerticalOptions = LayoutOptions.Start,
                    WidthRequest = 20
                };
                attendingImage.SetBinding(VisualElement.IsVisibleProperty, "IsAttendingEvent");
                photoGrid.Children.Add(attendingImage);
                photoStack.Children.Add(photoGrid);

                var meetingStack = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    Orientation = StackOrientation.Horizontal
                };
                // Hides both the bookmark and send-request icons together.
                meetingStack.SetBinding(VisualElement.IsVisibleProperty, "IsVisibleMeetingBookMark");

                bookmarkImage.HorizontalOptions = LayoutOptions.Center;
                bookmarkImage.SetBinding(StorageImage.SourceProperty, "BookmarkedImage");
                bookmarkImage.VerticalOptions = LayoutOptions.Center;
                var bookmarkTap = new TapGestureRecognizer();
                // Gives the recognizer the row item as its BindingContext, so the page handler can
                // tell which attendee was tapped.
                bookmarkTap.SetBinding(BindableObject.BindingContextProperty, ".");
                // Bookmark_Tapped casts the sender to StorageImage and reads the row item from the
                // image, not from this recognizer.
                bookmarkTap.Tapped += root.Bookmark_Tapped;
                bookmarkImage.GestureRecognizers.Add(bookmarkTap);
                meetingStack.Children.Add(bookmarkImage);

                sendRequestImage.HorizontalOptions = LayoutOptions.Center;
                // Shown only when IsNotAvailableForMeeting is false, through the page's invert
                // converter.
                sendRequestImage.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("IsNotAvailableForMeeting", converter: (IValueConverter)FindResource("invertBoolenConverter")));
                sendRequestImage.SetBinding(StorageImage.SourceProperty, "SendImage");
                sendRequestImage.VerticalOptions = LayoutOptions.Center;
                var sendRequestTap = new TapGestureRecognizer();
                // The command is resolved against the page, not the row item, while the parameter
                // passed is the row item.
                sendRequestTap.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("SendMeetingRequestCommand", source: root));
                // SendMeetingRequestCommand receives the row item and navigates only if its
                // IsSended is true.
                sendRequestTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                sendRequestImage.GestureRecognizers.Add(sendRequestTap);
                meetingStack.Children.Add(sendRequestImage);

                photoStack.Children.Add(meetingStack);
                grid.Children.Add(photoStack);

                var detailsStack = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Spacing = 0
                };
                Grid.SetColumn(detailsStack, 1);

                var fullNameLabel = new Label { FontAttributes = FontAttributes.Bold, FontSize = 15 };
                fullNameLabel.SetBinding(VisualElement.IsVisibleProperty, "IsFullName");
                // DetailLableStyle fills the width and truncates long text at the tail.
                fullNameLabel.Style = (Style)FindResource("DetailLableStyle");
                fullNameLabel.SetBinding(Label.TextProperty, "FullName");
                fullNameLabel.TextColor = Color.Black;
                detailsStack.Children.Add(fullNameLabel);

                var designationLabel = new Label { FontAttributes = FontAttributes.Bold, FontSize = 14 };
                designationLabel.SetBinding(VisualElement.IsVisibleProperty, "IsDesignation");
                designationLabel.Style = (Style)FindResource("DetailLableStyle");
                designationLabel.SetBinding(Label.TextProperty, "Designation");
                designationLabel.TextColor = Color.Gray;
                detailsStack.Children.Add(designationLabel);

                var companyLabel = new Label { FontSize = 14 };
                companyLabel.SetBinding(VisualElement.IsVisibleProperty, "IsCompanyName");
                companyLabel.Style = (Style)FindResource("DetailLableStyle");
                companyLabel.SetBinding(Label.TextProperty, "CompanyName");
                companyLabel.TextColor = Color.Gray;
                detailsStack.Children.Add(companyLabel);

                var countryLabel = new Label { FontAttributes = FontAttributes.Bold, FontSize = 14 };
                countryLabel.SetBinding(VisualElement.IsVisibleProperty, "IsCountry");
                countryLabel.Style = (Style)FindResource("DetailLableStyle");
                countryLabel.SetBinding(Label.TextProperty, "Country");
                countryLabel.TextColor = Color.Gray;
                detailsStack.Children.Add(countryLabel);

                var mobileLabel = new Label { FontSize = 14 };
                mobileLabel.SetBinding(VisualElement.IsVisibleProperty, "IsMobileVisible");
                mobileLabel.SetBinding(Label.TextProperty, "Mobile");
                // No detail style here, so long numbers are not truncated; the gray color comes
                // from the application resources, since the page adds no color.
                mobileLabel.TextColor = (Color)FindResource("gray");
                detailsStack.Children.Add(mobileLabel);

                var requestLabel = new Label { FontSize = 14 };
                // No visibility binding, so this label stays in the layout even when RequestText
                // is empty.
                requestLabel.SetBinding(Label.TextProperty, "RequestText");
                requestLabel.TextColor = (Color)FindResource("MainColor");
                detailsStack.Children.Add(requestLabel);

                grid.Children.Add(detailsStack);

                var flagImage = new StorageImage();
                Grid.SetColumn(flagImage, 2);
                flagImage.SetBinding(VisualElement.IsVisibleProperty, "IsAttendingMeeting");
                // The flag source is fixed rather than bound; only its visibility follows the row
                // item.
                flagImage.SetValue(StorageImage.SourceProperty, new CustomImageConverter().ConvertFromInvariantString("flag.png"));
                flagImage.VerticalOptions = LayoutOptions.Start;
                flagImage.WidthRequest = 35;
                var flagTap = new TapGestureRecognizer();
                // Unlike the bookmark tap, this recognizer gets no binding, so the handler has to
                // reach the row item through the tapped view.
                flagTap.Tapped += root.FlagClicked;
                flagImage.GestureRecognizers.Add(flagTap);
                grid.Children.Add(flagImage);

                var projectCountLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                };
                Grid.SetColumn(projectCountLabel, 2);
                // Any visibility rule for the count comes from this style, not from a binding
                // here.
                projectCountLabel.Style = (Style)FindResource("LabelIsVisibleBehaviorStyleOneTime");
                projectCountLabel.SetBinding(Label.TextProperty, "ProjectCount");
                projectCountLabel.TextColor = Color.Black;
                // End alignment keeps the count below the Start-aligned flag in the shared column.
                projectCountLabel.VerticalOptions = LayoutOptions.End;
                var projectCountTap = new TapGestureRecognizer();
                projectCountTap.Tapped += root.ProjectCountClicked;
                projectCountLabel.GestureRecognizers.Add(projectCountTap);
                grid.Children.Add(projectCountLabel);

                // The row's tick for the download buttons; unticking a row clears Select All.
                var selectCheckBox = new CheckBox { IsVisible = root.stkButton.IsVisible, VerticalOptions = LayoutOptions.Center };
                ((INameScope)nameScope).RegisterName("chkSelect", selectCheckBox);
                // Third child of column 2, centered between the Start-aligned flag and the
                // End-aligned project count.
                Grid.SetColumn(selectCheckBox, 2);
                // CheckBox.IsChecked binds two-way by default, so ticking writes IsSelected on the
                // row item, which GetSelectedIds reads.
                selectCheckBox.SetBinding(CheckBox.IsCheckedProperty, "IsSelected");
                selectCheckBox.CheckedChanged += root.Checkbox_IsCheckedChanged;
                grid.Children.Add(selectCheckBox);

                cell.View = grid;
                return cell;
            }

            /// <summary>
            /// Walks parentValues in order, so the nearest parent whose own dictionary holds the
            /// key wins. If none does, the key is read from the application resources, whose
            /// indexer throws KeyNotFoundException when the key is absent there too.
            /// </summary>
            private object FindResource(string key)
            {
                foreach (var parent in parentValues)
                {
                    if (parent is VisualElement element && element.Resources.TryGetValue(key, out var value))
                    {
                        return value;
                    }
                }
                return Application.Current.Resources[key];
            }
        }
    }
}
