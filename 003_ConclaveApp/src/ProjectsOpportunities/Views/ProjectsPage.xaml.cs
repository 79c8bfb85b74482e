/*
 * Shows a paged, pull-to-refresh list of project opportunities for one tab, with country, sector
 * and bookmark filters, per-row and select-all ticks, and a PDF download of the ticked projects.
 * InitializeComponent builds the whole view tree in code. The tab constructor then wires
 * MainList's page callback, which fetches each page synchronously through ApiCalls using the
 * current filter fields. For that reason every filter handler first changes those fields, then
 * calls MainList.ResetList and then StartLoadingDataAsync. The country and sector choices come
 * from a separate "sector_country" call and feed the two popups. Selection of rows is stored as
 * IsSelectedForAll plus the rows whose tick differs from it, and GetSelectedIds turns that pair
 * into the ids sent for the download.
 */
using ConclaveApp.BusinessLogic;
using ConclaveApp.CustomRenderers;
using ConclaveApp.Helpers;
using ConclaveApp.ProjectsOpportunities.Models;
using PagingList;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ConclaveApp.B2B.Views;
using ConclaveApp.CommonUtilities;
using ConclaveApp.Helpers.Converters;
using ConclaveApp.Views;
using CheckBox = Xamarin.Forms.CheckBox;
using DelegatesModel = ConclaveApp.Delegates.Models.DelegatesModel;
using IndexedListView = PagingList.IndexedListView;

namespace ConclaveApp.ProjectsOpportunities.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProjectsPage : BaseContentPage
    {
        public static ProjectsPage projectsPage;
        /// <summary>
        /// Sector names, not ids, sent as the Sector filter on every page request and on the
        /// download; null means no sector filter. It is static, so one value is shared by every
        /// ProjectsPage and outlives any single page.
        /// </summary>
        public static string[] Selected_SectorList;
        private List<ProjectDetail> ProjectDetail = new List<ProjectDetail>();
        private List<Country> countries = new List<Country>();
        private List<Sector> sectors = new List<Sector>();
        /// <summary>
        /// Null means no country filter; it is set only from a country picked in the popup.
        /// </summary>
        private int? SelectedCountry;
        /// <summary>
        /// Static sector id that ResetList ticks in the popup when a sector filter is already
        /// applied.
        /// </summary>
        public static int sectorId;
        private bool ShowContactDetail;
        private int TabId;
        private int TotalCount;
        private List<int> ProjectId = new List<int>();
        private int i;
        /// <summary>
        /// IsAlternative and LastCountry carry the colour band from one page to the next, so a run
        /// of one country split over two pages keeps one colour.
        /// </summary>
        private bool IsAlternative;
        private string LastCountry;
        /// <summary>
        /// Static; the tab constructor sets it and OnAppearing clears it after the first load, so
        /// only the first appearance loads data.
        /// </summary>
        public static bool CallFirstTime;
        /// <summary>
        /// When true, every project counts as selected except rows whose IsSelected is false; when
        /// false, only ticked rows count. GetSelectedIds reads both forms.
        /// </summary>
        private bool IsSelectedForAll = false;
        string chkCallFor = "Parent";
        string chkCallForsec = "Parentsec";
        /// <summary>
        /// Rows requested per page by the ItemSourceFunc callback.
        /// </summary>
        private int PageSize = 10;
        /// <summary>
        /// Id placed first in the download request to stand for "every project, minus the ids that
        /// follow".
        /// </summary>
        private const string AllIdText = "All";
        /// <summary>
        /// Readonly, so it can only change in a constructor; the tab constructor assigns it as its
        /// last step, and the page callback reads it at request time.
        /// </summary>
        private readonly int? regId = null;
        /// <summary>
        /// IsBookMarked is the value sent to the API; BookmarkFilter_Tapped always sets it together
        /// with BookmarkedCheck, so the two stay equal.
        /// </summary>
        private bool IsBookMarked;
        private bool BookmarkedCheck;
        private Grid MainGrid;
        private IndexedListView MainList;
        private Label CountryText;
        private StorageImage dropdown;
        private StorageImage CrossImgCoun;
        private Label Sectortxt;
        private StorageImage DropdownSec;
        private StorageImage CrossImgSec;
        private Label Totlecount;
        private StackLayout SellectAll;
        private CheckBox chkSelectAll;
        private StorageImage BookMarkChecBox;
        private Label BookmarkCheckBox;
        private Button Downloabtn;
        private Grid dilog_popup_Country;
        private Label lblCountry;
        private Entry EntSearchCountry;
        private Image imgSearchCountry;
        private StorageImage imgCloseCountry;
        private StackLayout lblrecord;
        private ListView popuplist;
        private Grid dilog_popup_sector;
        private Label lblSector;
        private Entry EntSearchSector;
        private Image imgSearchSector;
        private StorageImage imgCloseSector;
        private StackLayout lblrecords;
        private ListView popuplists;
        private CheckBox SelectAllCheckBox_Sector;
        private CustomActivityIndicator Indicator;

        /// <summary>
        /// Builds the view and hides the navigation bar, but wires none of the list callbacks or
        /// filter lists that the tab constructor sets up.
        /// </summary>
        public ProjectsPage()
        {

            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
        }

        /// <summary>
        /// Wires the list's refresh, loading and paging callbacks to this page's filter fields. It
        /// does not load rows itself; OnAppearing does that through CallFirstTime.
        /// </summary>
        public ProjectsPage(TabDetail tab, bool _ShowContactDetail = false, int? RegId = null)
        {
            InitializeComponent();
            CallFirstTime = true;
            Title = tab.TabName;
            TabId = tab.TabId;
            ShowContactDetail = _ShowContactDetail;
            // Not awaited, so the country and sector popups fill in whenever the call completes,
            // possibly after the page is shown.
            GetSector_Country();
            // Pull-to-refresh clears every filter, tick and search field back to the start state,
            // then reloads the rows and the filter lists.
            MainList.RefreshCommand = new Command(async () =>
            {
                
                try
                {
                    SelectedCountry = null;
                    Selected_SectorList = null;
                    SelectAllCheckBox_Sector.IsChecked = false;
                    chkSelectAll.IsChecked = false;
                    IsSelectedForAll = false;                    
                    ProjectDetail.Clear();
                    ProjectId.Clear();
                    CountryText.Text = "Select country";
                    Sectortxt.Text = "Select sector";
                    Downloabtn.IsVisible = true;
                    SellectAll.IsVisible = true;
                    dropdown.IsVisible = DropdownSec.IsVisible = true;
                    CrossImgCoun.IsVisible = CrossImgSec.IsVisible = false;
                    lblSector.IsVisible = true;
                    EntSearchSector.IsVisible = false;
                    imgSearchSector.IsVisible = true;
                    imgCloseSector.IsVisible = false;
                    EntSearchSector.Text = "";
                    MainList.ResetList();
                    // The first page and the sector/country lists load concurrently, and
                    // IsRefreshing is cleared only after both have finished.
                    await Task.WhenAll(MainList.StartLoadingDataAsync(), GetSector_Country());
                    MainList.IsRefreshing = false;
                    // Recounts ticked sectors so the sector label matches the freshly loaded
                    // sector list.
                    ChangeLabelSelectedText();
                }
                catch(Exception ex)
                {
                    AppCenterMethods.TrackError(ex);
                }
            });

            // The bool argument mirrors the loading state: the indicator is shown while it is
            // true. When loading ends, the no-record placeholder is applied to the list.
            MainList.LoadingChanged += (object _, bool e) =>
            {
                if (!e)
                {
                    MainList.IndexedItemsSource.ApplyNoRecord(MainList, "NoRecord.png", "No Records Found");
                }

                // TotalCount comes from the last fetched page. For example, TotalCount 1 hides
                // Select All but shows Download, and TotalCount 0 hides both as well as the total
                // label.
                SellectAll.IsVisible = TotalCount > 1;
                Downloabtn.IsVisible = TotalCount > 0;
                Totlecount.Text = $"Total Projects ({TotalCount})";
                Totlecount.IsVisible = TotalCount == 0 ? false : true;

                // Only the indicator is posted to the main thread; the updates above run on
                // whichever thread raised the event.
                Device.BeginInvokeOnMainThread(() =>
                {
                    Indicator.IsVisible = e;
                });
            };

            // Paging callback. It blocks on the API call with GetResult and returns that page's
            // rows. It returns null both when the response has no rows and when anything throws,
            // in which case the error is logged.
            MainList.ItemSourceFunc += (pageIndex, token) =>
            {
                try
                {
                    ProjectOpportunitie data = ApiCalls.GetProjectOpportunitieData(
                        new ProjectOpportunityDetailsINPut()
                        {
                            EventId = ConclaveApp.CommonUtilities.CommonData.EventId,
                            CallForDataType = "list",
                            DataListId = TabId,
                            PageIndex = pageIndex,
                            PageSize = PageSize,
                            CallFor = "app",
                            Country = SelectedCountry,
                            Sector = Selected_SectorList,
                            RegId = regId,
                            IsBookMarked = IsBookMarked
                        }).GetAwaiter().GetResult();

                    // A null page leaves TotalCount at its previous value.
                    if (data?.ProjectDetail == null)
                    {
                        return null;
                    }
                    // DetailCount is the total across all pages, not the size of this page; the
                    // header's "Total Projects" shows it.
                    TotalCount = data.count.DetailCount;

                    // Each change of country name flips the colour. For example, countries A, A,
                    // B, A starting from IsAlternative false give blue, blue, orange, blue.
                    foreach (ProjectDetail item in data.ProjectDetail)
                    {
                        if (LastCountry != item.CountryName)
                        {
                            IsAlternative = !IsAlternative;
                            LastCountry = item.CountryName;
                        }

                        item.CountryColors = GetColor(IsAlternative);
                    }

                    // Pages loaded after Select All was ticked arrive already ticked, so the rows
                    // on screen agree with IsSelectedForAll.
                    if (IsSelectedForAll)
                    {
                        data.ProjectDetail.ForEach(x => x.IsSelected = IsSelectedForAll);
                    }                      

                    return data.ProjectDetail;
                }
                catch (Exception e)
                {
                    AppCenterMethods.TrackError(e);
                    return null;
                }
            };
            // The lambda above reads the field when it runs, so every page request gets this value
            // even though it is assigned last.
            regId = RegId;
        }

        /// <summary>
        /// True gives blue and false gives orange; the result is a hex string bound to the row's
        /// country label colour.
        /// </summary>
        string GetColor(bool _IsAlternative) => _IsAlternative ? "#0000FF" : "#FF8C00";
        /// <summary>
        /// Fetches the country and sector lists in one call. Both lists and both popups are
        /// replaced only when both arrive non-empty; otherwise the earlier lists stay.
        /// </summary>
        public async Task GetSector_Country()
        {
            var opportunitiesDetails = await ApiCalls.GetProjectOpportunitieData(
                                new ProjectOpportunityDetailsINPut()
                                {
                                    EventId = ConclaveApp.CommonUtilities.CommonData.EventId,
                                    CallForDataType = "sector_country",
                                    CallFor ="app"
                                });

            if (opportunitiesDetails.countries != null && opportunitiesDetails.countries.Count > 0 && opportunitiesDetails.Sectors != null && opportunitiesDetails.Sectors.Count > 0)
            {
                // The fields keep the full lists because search results are built from them and
                // sector ticks are stored on their items.
                popuplist.ItemsSource = countries = opportunitiesDetails.countries;
                popuplists.ItemsSource = sectors = opportunitiesDetails.Sectors;
            }
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                // Only the first appearance after the tab constructor loads rows. Coming back from
                // a detail page keeps the loaded list and its ticks.
                if (CallFirstTime)
                {
                    await ResetList();
                    CallFirstTime = false;
                }
            }
            catch (Exception e)
            {
                AppCenterMethods.TrackError(e);
            }
        }

        /// <summary>
        /// Clears the list's select-all state, unticks every sector, reloads from the first page,
        /// and then restores the popup state for an applied sector filter.
        /// </summary>
        public async Task ResetList()
        {
            IsSelectedForAll = false;
            // When the box was ticked, this raises SelectAllCheckBox_Sector_CheckedChanged, which
            // unticks every sector. ApplyCheckSector covers the case where it was already clear.
            SelectAllCheckBox_Sector.IsChecked = false;
            ApplyCheckSector(false);
            MainList.ResetList();
            // The request still sends the static Selected_SectorList, because the sector ticks
            // cleared above are not what the filter reads.
            await MainList.StartLoadingDataAsync();

            if(Selected_SectorList!=null && Selected_SectorList.ToList().Count > 0)
            {
                                 // Only the sector whose SectorId equals the static sectorId is
                                 // ticked. Other names in Selected_SectorList stay unticked in the
                                 // popup, though they still filter the rows.
                                 sectors.Where(w => w.SectorId == sectorId).ToList().ForEach(s => s.IsSelected = true);
                DropdownSec.IsVisible = false;
                CrossImgSec.IsVisible = true;
                ChangeLabelSelectedText();
            }
        }

        /// <summary>
        /// Returns at once; rows are loaded by OnAppearing and by MainList's own paging.
        /// </summary>
        protected override Task LoadDataAsync()
        {
            return Task.CompletedTask;
        }

        private void CountryFilter_Tapped(object sender, EventArgs e)
        {
            dilog_popup_Country.IsVisible = true;
        }

        /// <summary>
        /// Case-insensitive substring search over the full country list. For example, "ind" matches
        /// "India". Because every string contains the empty string, an empty search also ends with
        /// the full list. The no-record label replaces the list only when nothing matches.
        /// </summary>
        private void EntSearchCountry_TextChanged(object sender, TextChangedEventArgs e)
        {
            lblrecord.IsVisible = false;
            popuplist.IsVisible = true;
            if (string.IsNullOrEmpty(EntSearchCountry.Text))
            {
                popuplist.ItemsSource = countries;
            }
           var filteredCountries= countries.Where(x => x.CountryName.ToLower().Contains(EntSearchCountry.Text.ToLower()));
            popuplist.ItemsSource = filteredCountries;
            if(filteredCountries.ToList().Count == 0)
            {
                popuplist.IsVisible = false;
                lblrecord.IsVisible = true;
            }
        }

        /// <summary>
        /// Clearing the text first raises TextChanged, which restores the full list before the
        /// entry appears and takes focus.
        /// </summary>
        private void CountrySearch_Tapped(object sender, EventArgs e)
        {
            EntSearchCountry.Text = "";
            lblCountry.IsVisible = false;
            imgSearchCountry.IsVisible = false;
            EntSearchCountry.IsVisible = true;
            imgCloseCountry.IsVisible = true;
            EntSearchCountry.Focus();
        }

        /// <summary>
        /// Resetting the text raises TextChanged, so the popup shows every country again when
        /// search closes.
        /// </summary>
        private void CountrySearchClose_Tapped(object sender, EventArgs e)
        {
            lblCountry.IsVisible = true;
            EntSearchCountry.IsVisible = false;
            imgSearchCountry.IsVisible = true;
            imgCloseCountry.IsVisible = false;
            EntSearchCountry.Text = "";
        }

        private void CountryPopupClose_Tapped(object sender, EventArgs e)
        {
            dilog_popup_Country.IsVisible = false;
        }

        /// <summary>
        /// Setting SelectedItem to null below raises ItemSelected again with a null item. The null
        /// check returns on that second call, and clearing the selection lets the same country be
        /// picked again later.
        /// </summary>
        private async void Popuplist_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                var country = e.SelectedItem as Country;
                if (country == null)
                {
                    return;
                }
                SelectedCountry = country.CountryId;
                CountryText.Text = country.CountryName;
                dilog_popup_Country.IsVisible = false;
                popuplist.SelectedItem = null;
                // ResetList drops the loaded pages so paging restarts at the first page with the
                // new country.
                MainList.ResetList();
                await MainList.StartLoadingDataAsync();
                // The clear icon replaces the dropdown arrow only after the first page has loaded.
                CrossImgCoun.IsVisible = true;
                dropdown.IsVisible = false;
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
        }

        /// <summary>
        /// Same switch as the country search: clearing the text first brings back the full sector
        /// list before the entry takes focus.
        /// </summary>
        private void SectorSearch_Tapped(object sender, EventArgs e)
        {
            EntSearchSector.Text = "";
            lblSector.IsVisible = false;
            imgSearchSector.IsVisible = false;
            EntSearchSector.IsVisible = true;
            imgCloseSector.IsVisible = true;
            EntSearchSector.Focus();
        }

        private void SectorSearchClose_Tapped(object sender, EventArgs e)
        {
            lblSector.IsVisible = true;
            EntSearchSector.IsVisible = false;
            imgSearchSector.IsVisible = true;
            imgCloseSector.IsVisible = false;
            EntSearchSector.Text = "";
        }

        private void SectorFilter_Tapped(object sender, EventArgs e)
        {
            dilog_popup_sector.IsVisible = true;
        }

        /// <summary>
        /// Applies the ticked sectors as the filter. With nothing ticked this gives an empty array
        /// rather than null, so the list reloads with an empty Sector filter and the label reads
        /// "Select sector".
        /// </summary>
        private async void SectorOk_Tapped(object sender, EventArgs e)
        {
            try
            {
                Selected_SectorList = sectors?.Where(z => z.IsSelected)?.Select(z => z.SectorName)?.ToArray();
                dilog_popup_sector.IsVisible = false;
                // The clear icon replaces the dropdown arrow only when at least one sector is
                // applied.
                if (Selected_SectorList.ToList().Count > 0)
                {
                    CrossImgSec.IsVisible = true;
                    DropdownSec.IsVisible = false;
                }

                MainList.ResetList();
                ChangeLabelSelectedText();
                await MainList.StartLoadingDataAsync().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
                return;
            }
        }

        private void SectorPopupClose_Tapped(object sender, EventArgs e)
        {
            dilog_popup_sector.IsVisible = false;
            // Close drops the ticks not applied with OK, so the filter and its label stay as they were.
            sectors.ForEach(s => s.IsSelected = Selected_SectorList?.Contains(s.SectorName) == true);
            // Kept from raising its handler, because that handler would tick or untick every
            // sector. For example, three sectors all in the applied filter tick the box, and an
            // empty sector list leaves it clear.
            GeneralMethods.ChangeCheckboxWithoutRaisingEvent(SelectAllCheckBox_Sector, SelectAllCheckBox_Sector_CheckedChanged, sectors.Count > 0 && sectors.All(s => s.IsSelected));
            // Reassigning after null makes the list rebuild its rows, so each checkbox reads the
            // restored IsSelected.
            popuplists.ItemsSource = null;
            popuplists.ItemsSource = sectors;
            ChangeLabelSelectedText();
        }

        /// <summary>
        /// The filtered lists are new List objects but hold the same Sector items, so a tick made
        /// in a search result marks the item that SectorOk_Tapped later reads.
        /// </summary>
        private void EntSearchSector_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (sectors != null)
            {
                lblrecords.IsVisible = false;
                popuplists.IsVisible = true;
                if (string.IsNullOrEmpty(EntSearchSector.Text))
                {
                    popuplists.ItemsSource = sectors.ToList();
                    return;
                }
                var SearchText = EntSearchSector.Text.ToLower();
                var searchList = sectors.Where(x => x.SectorName.ToLower().Contains(SearchText)).ToList();
                popuplists.ItemsSource = searchList;
                if (searchList.Count == 0)
                {
                    popuplists.IsVisible = false;
                    lblrecords.IsVisible = true;
                }
            }
        }

        /// <summary>
        /// The tapped label's binding context is its row's ProjectDetail, which is passed with
        /// ShowContactDetail to the detail page.
        /// </summary>
        private async void ReadMore_Tapped(object sender, EventArgs e)
        {
           var project = (sender as Label).BindingContext as ProjectDetail;
           if (project != null)
           {
               await Navigation.PushAsync(new ProjectsDetailsPage(project, ShowContactDetail));
          }            
        }
        
        /// <summary>
        /// Clearing the sector box first raises its handler, which unticks every sector. The static
        /// filter is then nulled and the list reloads from the first page.
        /// </summary>
        private async void ClearSectorFilter_Tapped(object sender, EventArgs e)
        {
            try
            {
                CrossImgSec.IsVisible = false;
                SelectAllCheckBox_Sector.IsChecked = false;
                DropdownSec.IsVisible = true;
                EntSearchSector.Text = "";
                popuplists.ItemsSource = null;
                ApplyCheckSector(false);
                Sectortxt.Text = "Select sector";
                ProjectsPage.Selected_SectorList = null;
                MainList.ResetList();
                MainList.StartLoadingDataAsync().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                ConclaveApp.Helpers.AppCenterMethods.TrackError(ex, "TapGestureRecognizer_Tapped_9");
                return;
            }
        }

        /// <summary>
        /// Unticking chkSelectAll raises SelectAllCheckChanged, which clears IsSelectedForAll and
        /// unticks the loaded rows before the country filter is dropped.
        /// </summary>
        private async void ClearCountryFilter_Tapped(object sender, EventArgs e)
        {
            try
            {
                dropdown.IsVisible = true;
                chkSelectAll.IsChecked = false;
                CrossImgCoun.IsVisible = false;
                CountryText.Text = "Select country";
                popuplist.SelectedItem = false;
                SelectedCountry = null;
                MainList.ResetList();
                await MainList.StartLoadingDataAsync().ConfigureAwait(false);
            }
            catch(Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
        }

        /// <summary>
        /// The loaded rows are copied to a list on a background thread. The flags are set after the
        /// await, and each row checkbox is bound two-way to its flag. Only rows already loaded
        /// change here; later pages take the flag in the page callback.
        /// </summary>
        private async Task ApplyCheck(bool IsChecked)
        {
            var items = await Task.Run(() =>
                   MainList.IndexedItemsSource
                        .Cast<ProjectDetail>().ToList());
            items.ForEach(x => x.IsSelected = IsChecked);
        }

        /// <summary>
        /// Encodes the selection over loaded rows. With IsSelectedForAll false and rows 12 and 15
        /// ticked, it gives ["12","15"]. With it true and row 15 unticked, it gives ["All","15"],
        /// meaning all except 15. Select-all with nothing unticked gives ["All"], and nothing
        /// ticked without select-all gives an empty array.
        /// </summary>
        private Task<string[]> GetSelectedIds() =>
            Task.Run(() =>
            {
                var ids = new List<string>();

                if (IsSelectedForAll)
                {
                    ids.Add(AllIdText);
                }

                foreach (var item in MainList.IndexedItemsSource.Cast<ProjectDetail>().Where(x => !x.IsSelected.Equals(IsSelectedForAll)))
                {
                    ids.Add(item.ProjectId);
                }

                return ids.ToArray();
            });

        /// <summary>
        /// Requests a PDF for the selected ids together with the current country and sector
        /// filters, then downloads it. An empty selection shows an alert instead.
        /// </summary>
        private async void Downloabtn_Clicked(object sender, EventArgs e)
        {
            try
            {
                Indicator.IsVisible = true;
                var selected = await GetSelectedIds();
                if (selected != null && selected.Count() > 0)
                {
                    string pdfUrl = await ConclaveApp.BusinessLogic.ApiCalls.GetProjectOpportunitieDetailPdf(new ProjectOpportunityDetailsINPut
                    {
                        EventId = CommonData.EventId,
                        CallFor = "app",
                        Country = SelectedCountry,
                        Sector = Selected_SectorList,
                        ProjectId = selected
                    });
                    if (!string.IsNullOrEmpty(pdfUrl))
                    {
                        // The file name is the current millisecond (0 to 999) prefixed to the
                        // URL's file name. For example, 347 and "report.pdf" give "347report.pdf".
                        GeneralMethods.DownloadFileUsingNative(pdfUrl, Convert.ToString(DateTime.Now.Millisecond) + System.IO.Path.GetFileName(pdfUrl));
                    }
                }
                else
                {
                    await DisplayAlert("", "Please select at least 1 item", "ok");
                }

            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
            finally
            {
                // Runs after the alert, after the download call, and after a logged error alike.
                Indicator.IsVisible = false;
            }
        }
        /// <summary>
        /// Sets every sector to the same tick and rebinds the popup list so its rows show the new
        /// state. It does nothing when sectors is null.
        /// </summary>
        private void ApplyCheckSector(bool IsChecked)
        {
            if (sectors != null)
            {
                foreach (var item in sectors)
                {
                    item.IsSelected = IsChecked;
                }
                popuplists.ItemsSource = null;
                popuplists.ItemsSource = sectors;
            }
        }

        /// <summary>
        /// Ticking a row checks whether all loaded rows are now ticked. Unticking clears the Select
        /// All box with SelectAllCheckChanged kept from running, so IsSelectedForAll stays as it
        /// was and the row becomes an exception in GetSelectedIds.
        /// </summary>
        private void SingleCheckChanged(object sender, CheckedChangedEventArgs e)
        {
            if (e.Value)
            {
                CheckForSelectAll();
            }
            else
            {
                GeneralMethods.ChangeCheckboxWithoutRaisingEvent(chkSelectAll, SelectAllCheckChanged, false);
            }
        }

        /// <summary>
        /// Zero ticked sectors shows "Select sector". One or two ticks with an applied filter shows
        /// the applied names, for example "Energy,Water". Otherwise it shows the count, for example
        /// "4 Selected". The names come from Selected_SectorList, not from the ticks.
        /// </summary>
        void ChangeLabelSelectedText()
        {
            try
            {
                int counter = 0;
                sectors.ForEach(x =>
                {
                    if (x.IsSelected)
                        counter++;
                });
                Sectortxt.Text = counter == 0 ? "Select sector"
                    : counter < 3 && Selected_SectorList?.Length > 0 ? string.Join(",", Selected_SectorList) : string.Format("{0} Selected", counter);
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
        }

        /// <summary>
        /// Stores the flag before ticking rows, so GetSelectedIds and later pages read the new
        /// mode. The indicator stays up until every loaded row is set.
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
                AppCenterMethods.TrackError(ex);
            }
            finally
            {
                Indicator.IsVisible = false;
            }
        }
        private void SelectAllCheckBox_Sector_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            try
            {
                ApplyCheckSector(e.Value);
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
        }
        /// <summary>
        /// Ticking the last unticked sector ticks Select All, whose handler ticks every sector and
        /// rebinds the list. Unticking one clears Select All without its handler, so the other
        /// sectors keep their ticks.
        /// </summary>
        private void SectorCheckBox_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            try
            {
                if (e.Value)
                {
                    if (sectors.Count == sectors.Where(x => x.IsSelected).Count())
                    {
                        SelectAllCheckBox_Sector.IsChecked = true;
                    }
                }
                else
                {
                    GeneralMethods.ChangeCheckboxWithoutRaisingEvent(SelectAllCheckBox_Sector, SelectAllCheckBox_Sector_CheckedChanged, false);
                }
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
        }

        /// <summary>
        /// Scans loaded rows on a background thread and stops at the first unticked one. When all
        /// are ticked, it ticks Select All on the main thread. That raises SelectAllCheckChanged,
        /// so IsSelectedForAll becomes true. An empty source counts as all ticked.
        /// </summary>
        private void CheckForSelectAll()
        {
            Task.Run(() =>
            {
                bool allSelected = true;
                foreach (var item in MainList.IndexedItemsSource.Cast<ProjectDetail>())
                {
                    if (!item.IsSelected)
                    {
                        allSelected = false;
                        break;
                    }
                }
                if (allSelected)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        chkSelectAll.IsChecked = true;
                    });
                }

            });
        }
        /// <summary>
        /// Flips the row's flag before the API call, sends 1 for bookmarked and 0 for not, and then
        /// swaps the icon to match. Only a new bookmark shows the confirmation.
        /// </summary>
        private async void Bookmark_Tapped(object sender, EventArgs e)
        {
            try
            {
                var bookmarkImage = sender as StorageImage;
                if (bookmarkImage.BindingContext is ProjectDetail data)
                {
                    data.IsBookmarked = !data.IsBookmarked;
                    await ConclaveApp.Delegates.ApiCalls.BookMarkDelegate(0, data.IsBookmarked ? 1 : 0, Convert.ToString(CommonData.EventId), Convert.ToInt32(data.ProjectId));
                    bookmarkImage.Source = data.IsBookmarked ? "bookmark3.png" : "bookmark2.png";
                    if (data.IsBookmarked)
                    {
                        AlertMessages.ShowAlert("Project has been bookmarked.");
                    }
                }
                else
                {
                    await DisplayAlert("", "Something went wrong", "OK");
                }

            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
        }

        /// <summary>
        /// Copies the row's contact fields into a DelegatesModel and opens the meeting request page
        /// only when IsSended is true.
        /// </summary>
        private async void SendRequest_Tapped(object sender, EventArgs e)
        {
            try
            {
                var uiimg = sender as StorageImage;
                if (uiimg.BindingContext is ProjectDetail data)
                {
                    DelegatesModel model = new DelegatesModel
                    {
                        RegId = data.RegId,
                        FullName = data.ContactPerson,
                        IsSended = data.IsSended
                    };
                    if (model != null)
                    {
                        if (model.IsSended)
                            await Navigation.PushAsync(new SendMeetingRequestPage(model)).ConfigureAwait(false);
                    }
                }

            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
        }

        /// <summary>
        /// Toggles the bookmark-only filter, swaps its icon, and reloads from the first page with
        /// the new flag in each request.
        /// </summary>
        private async void BookmarkFilter_Tapped(object sender, EventArgs e)
        {
            try
            {
                BookmarkedCheck = IsBookMarked = !BookmarkedCheck;
                BookMarkChecBox.Source = IsBookMarked ? "bookmark3.png" : "bookmark2.png";
                MainList.ResetList();
                await MainList.StartLoadingDataAsync().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
        }

        /// <summary>
        /// Builds the whole view tree in code. Children added later to the root grid draw on top,
        /// so the indicator covers both popups and the popups cover the list.
        /// </summary>
        private void InitializeComponent()
        {
            Resources = new ResourceDictionary();
            Resources.Add("invertBoolenConverter", new InvertBooleanConverter());

            var gray = (Color)Application.Current.Resources["gray"];
            var mainColor = (Color)Application.Current.Resources["MainColor"];
            var transBlack = (Color)Application.Current.Resources["TransBlack"];
            Color entryColor = Device.RuntimePlatform == Device.iOS
                ? gray
                : (Device.RuntimePlatform == Device.Android ? Color.White : Color.Default);
            double smallSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            double defaultSize = Device.GetNamedSize(NamedSize.Default, typeof(Label));
            var imageConverter = new CustomImageConverter();

            TapGestureRecognizer OnTap(EventHandler handler)
            {
                var recognizer = new TapGestureRecognizer();
                recognizer.Tapped += handler;
                return recognizer;
            }

            // Country filter
            CountryText = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 12,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                LineBreakMode = LineBreakMode.TailTruncation,
                Text = "Select country",
                TextColor = gray
            };
            dropdown = new StorageImage { HeightRequest = 15, HorizontalOptions = LayoutOptions.End, WidthRequest = 15 };
            dropdown.SetValue(StorageImage.SourceProperty, imageConverter.ConvertFromInvariantString("dropdown.png"));
            CrossImgCoun = new StorageImage { HeightRequest = 15, HorizontalOptions = LayoutOptions.End, IsVisible = false, WidthRequest = 15 };
            CrossImgCoun.SetValue(StorageImage.SourceProperty, imageConverter.ConvertFromInvariantString("BlackCross.png"));
            CrossImgCoun.GestureRecognizers.Add(OnTap(ClearCountryFilter_Tapped));

            var countryFrame = new Frame
            {
                Padding = 10,
                BorderColor = Color.LightGray,
                CornerRadius = 5,
                HasShadow = false,
                Content = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 20,
                    Children = { CountryText, dropdown, CrossImgCoun }
                }
            };
            Grid.SetColumn(countryFrame, 0);
            countryFrame.GestureRecognizers.Add(OnTap(CountryFilter_Tapped));

            // Sector filter
            Sectortxt = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 12,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                LineBreakMode = LineBreakMode.TailTruncation,
                Text = "Select sector",
                TextColor = gray
            };
            DropdownSec = new StorageImage { HeightRequest = 15, WidthRequest = 15 };
            DropdownSec.SetValue(StorageImage.SourceProperty, imageConverter.ConvertFromInvariantString("dropdown.png"));
            CrossImgSec = new StorageImage { HeightRequest = 15, HorizontalOptions = LayoutOptions.End, IsVisible = false, WidthRequest = 15 };
            CrossImgSec.SetValue(StorageImage.SourceProperty, imageConverter.ConvertFromInvariantString("BlackCross.png"));
            CrossImgSec.GestureRecognizers.Add(OnTap(ClearSectorFilter_Tapped));

            var sectorFrame = new Frame
            {
                Padding = 10,
                BorderColor = Color.LightGray,
                CornerRadius = 5,
                HasShadow = false,
                Content = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 20,
                    Children = { Sectortxt, DropdownSec, CrossImgSec }
                }
            };
            Grid.SetColumn(sectorFrame, 1);
            sectorFrame.GestureRecognizers.Add(OnTap(SectorFilter_Tapped));

            var filterGrid = new Grid
            {
                Padding = new Thickness(10, 0, 10, 0),
                ColumnSpacing = 20,
                HorizontalOptions = LayoutOptions.Center,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            filterGrid.Children.Add(countryFrame);
            filterGrid.Children.Add(sectorFrame);

            var separator = new BoxView
            {
                Margin = new Thickness(0, 10, 0, 0),
                BackgroundColor = Color.DarkGray,
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            // Count and select all
            Totlecount = new Label
            {
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = true,
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Center
            };
            chkSelectAll = new CheckBox { HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Center };
            chkSelectAll.CheckedChanged += SelectAllCheckChanged;
            SellectAll = new StackLayout
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    new Label
                    {
                        FontAttributes = FontAttributes.Bold,
                        FontSize = smallSize,
                        HorizontalOptions = LayoutOptions.EndAndExpand,
                        Text = "Select All",
                        VerticalOptions = LayoutOptions.Center
                    },
                    chkSelectAll
                }
            };
            var countRow = new StackLayout
            {
                HeightRequest = 40,
                Orientation = StackOrientation.Horizontal,
                Children = { Totlecount, SellectAll }
            };

            // Bookmarks
            BookMarkChecBox = new StorageImage { VerticalOptions = LayoutOptions.Center };
            BookMarkChecBox.SetValue(StorageImage.SourceProperty, imageConverter.ConvertFromInvariantString("bookmark2.png"));
            BookmarkCheckBox = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = smallSize,
                Text = "Tap here for bookmarked projects",
                VerticalOptions = LayoutOptions.Center
            };
            var bookmarkLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Start,
                IsVisible = true,
                Orientation = StackOrientation.Horizontal,
                Spacing = 5,
                Margin = new Thickness(0, 0, 0, 5),
                Children = { BookMarkChecBox, BookmarkCheckBox }
            };
            bookmarkLayout.GestureRecognizers.Add(OnTap(BookmarkFilter_Tapped));

            var headerLayout = new StackLayout
            {
                Spacing = 0,
                Children = { filterGrid, separator, countRow, bookmarkLayout }
            };

            MainList = new IndexedListView
            {
                HasUnevenRows = true,
                IsPullToRefreshEnabled = true,
                SelectionMode = ListViewSelectionMode.None,
                SeparatorColor = Color.White,
                SeparatorVisibility = SeparatorVisibility.None,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Header = headerLayout,
                ItemTemplate = new DataTemplate(new ProjectsItemTemplate { root = this }.LoadDataTemplate)
            };
            Grid.SetRow(MainList, 0);

            Downloabtn = new Button
            {
                Margin = new Thickness(-20, 0, -20, 0),
                Padding = 10,
                BackgroundColor = mainColor,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
                Text = "DOWNLOAD",
                VerticalOptions = LayoutOptions.End
            };
            Downloabtn.Clicked += Downloabtn_Clicked;
            Grid.SetRow(Downloabtn, 1);

            MainGrid = new Grid
            {
                Padding = new Thickness(20, 10, 20, 0),
                RowSpacing = 8,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            MainGrid.Children.Add(MainList);
            MainGrid.Children.Add(Downloabtn);

            // Country popup
            lblCountry = new Label
            {
                FontSize = 16,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = "Search",
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center
            };
            EntSearchCountry = new Entry
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
                Placeholder = "Search",
                PlaceholderColor = Color.White,
                VerticalOptions = LayoutOptions.Center,
                TextColor = entryColor
            };
            EntSearchCountry.TextChanged += EntSearchCountry_TextChanged;
            imgSearchCountry = new Image
            {
                HorizontalOptions = LayoutOptions.End,
                Source = "search.png",
                VerticalOptions = LayoutOptions.Center
            };
            imgSearchCountry.GestureRecognizers.Add(OnTap(CountrySearch_Tapped));
            imgCloseCountry = new StorageImage
            {
                HeightRequest = 20,
                HorizontalOptions = LayoutOptions.End,
                IsVisible = false,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 20
            };
            imgCloseCountry.SetValue(StorageImage.SourceProperty, imageConverter.ConvertFromInvariantString("Cross.png"));
            Grid.SetColumn(imgCloseCountry, 1);
            imgCloseCountry.GestureRecognizers.Add(OnTap(CountrySearchClose_Tapped));

            var countrySearchLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { lblCountry, EntSearchCountry, imgSearchCountry, imgCloseCountry }
            };
            Grid.SetRow(countrySearchLayout, 0);
            Grid.SetColumn(countrySearchLayout, 0);
            Grid.SetColumnSpan(countrySearchLayout, 2);
            countrySearchLayout.GestureRecognizers.Add(OnTap(CountrySearch_Tapped));

            var countrySearchBar = new Grid
            {
                Padding = 10,
                BackgroundColor = mainColor,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(9, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) }
                }
            };
            Grid.SetRow(countrySearchBar, 0);
            countrySearchBar.Children.Add(countrySearchLayout);

            lblrecord = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
                Children =
                {
                    new Label
                    {
                        FontAttributes = FontAttributes.Bold,
                        FontSize = defaultSize,
                        HorizontalOptions = LayoutOptions.Center,
                        Text = "No record found.",
                        TextColor = gray,
                        VerticalOptions = LayoutOptions.Center
                    }
                }
            };
            Grid.SetRow(lblrecord, 1);

            popuplist = new ListView
            {
                RowHeight = 40,
                SeparatorVisibility = SeparatorVisibility.None,
                ItemTemplate = new DataTemplate(new CountryItemTemplate { root = this }.LoadDataTemplate)
            };
            popuplist.ItemSelected += Popuplist_ItemSelected;
            Grid.SetRow(popuplist, 1);

            var countryCloseLabel = new Label
            {
                FontSize = 16,
                HorizontalOptions = LayoutOptions.Center,
                Text = "Close",
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center
            };
            countryCloseLabel.GestureRecognizers.Add(OnTap(CountryPopupClose_Tapped));
            var countryFooter = new StackLayout
            {
                Padding = 10,
                BackgroundColor = mainColor,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { countryCloseLabel }
            };
            Grid.SetRow(countryFooter, 2);

            var countryDialog = new Grid
            {
                Margin = 30,
                BackgroundColor = Color.White,
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(60) },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            countryDialog.Children.Add(countrySearchBar);
            countryDialog.Children.Add(lblrecord);
            countryDialog.Children.Add(popuplist);
            countryDialog.Children.Add(countryFooter);

            dilog_popup_Country = new Grid
            {
                BackgroundColor = transBlack,
                IsVisible = false
            };
            dilog_popup_Country.Children.Add(new Grid { BackgroundColor = Color.FromHex("#C8000000") });
            dilog_popup_Country.Children.Add(countryDialog);

            // Sector popup
            lblSector = new Label
            {
                FontSize = 16,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = "Search",
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center
            };
            EntSearchSector = new Entry
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
                Placeholder = "Search",
                VerticalOptions = LayoutOptions.Center,
                TextColor = entryColor,
                PlaceholderColor = entryColor
            };
            EntSearchSector.TextChanged += EntSearchSector_TextChanged;
            imgSearchSector = new Image
            {
                HorizontalOptions = LayoutOptions.End,
                Source = "search.png",
                VerticalOptions = LayoutOptions.Center
            };
            imgSearchSector.GestureRecognizers.Add(OnTap(SectorSearch_Tapped));
            imgCloseSector = new StorageImage
            {
                HeightRequest = 20,
                HorizontalOptions = LayoutOptions.End,
                IsVisible = false,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 20
            };
            imgCloseSector.SetValue(StorageImage.SourceProperty, imageConverter.ConvertFromInvariantString("Cross.png"));
            imgCloseSector.GestureRecognizers.Add(OnTap(SectorSearchClose_Tapped));

            var sectorSearchLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { lblSector, EntSearchSector, imgSearchSector, imgCloseSector }
            };
            Grid.SetRow(sectorSearchLayout, 0);
            Grid.SetColumn(sectorSearchLayout, 0);
            Grid.SetColumnSpan(sectorSearchLayout, 2);
            sectorSearchLayout.GestureRecognizers.Add(OnTap(SectorSearch_Tapped));

            var sectorSearchBar = new Grid
            {
                Padding = 10,
                BackgroundColor = mainColor,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(9, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) }
                }
            };
            Grid.SetRow(sectorSearchBar, 0);
            sectorSearchBar.Children.Add(sectorSearchLayout);

            lblrecords = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
                Children =
                {
                    new Label
                    {
                        FontAttributes = FontAttributes.Bold,
                        FontSize = defaultSize,
                        HorizontalOptions = LayoutOptions.Center,
                        Text = "No record found.",
                        TextColor = gray,
                        VerticalOptions = LayoutOptions.Center
                    }
                }
            };
            Grid.SetRow(lblrecords, 1);

            SelectAllCheckBox_Sector = new CheckBox
            {
                HeightRequest = 24,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                IsChecked = false,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 24
            };
            SelectAllCheckBox_Sector.CheckedChanged += SelectAllCheckBox_Sector_CheckedChanged;
            Grid.SetColumn(SelectAllCheckBox_Sector, 0);
            var sectorSelectAllLabel = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = "Select All"
            };
            Grid.SetColumn(sectorSelectAllLabel, 1);
            var sectorListHeader = new Grid
            {
                Padding = new Thickness(5, 0, 0, 5),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(30) },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            sectorListHeader.Children.Add(SelectAllCheckBox_Sector);
            sectorListHeader.Children.Add(sectorSelectAllLabel);

            popuplists = new ListView
            {
                HasUnevenRows = true,
                SelectionMode = ListViewSelectionMode.None,
                SeparatorVisibility = SeparatorVisibility.None,
                Header = sectorListHeader,
                ItemTemplate = new DataTemplate(new SectorItemTemplate { root = this }.LoadDataTemplate)
            };
            Grid.SetRow(popuplists, 1);

            var sectorOkLabel = new Label
            {
                FontSize = 16,
                HorizontalOptions = LayoutOptions.Center,
                Text = "OK",
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(sectorOkLabel, 0);
            sectorOkLabel.GestureRecognizers.Add(OnTap(SectorOk_Tapped));
            var sectorCloseLabel = new Label
            {
                FontSize = 16,
                HorizontalOptions = LayoutOptions.Center,
                Text = "Close",
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(sectorCloseLabel, 1);
            sectorCloseLabel.GestureRecognizers.Add(OnTap(SectorPopupClose_Tapped));
            var sectorFooter = new Grid
            {
                Padding = 10,
                BackgroundColor = mainColor,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            Grid.SetRow(sectorFooter, 2);
            sectorFooter.Children.Add(sectorOkLabel);
            sectorFooter.Children.Add(sectorCloseLabel);

            var sectorDialog = new Grid
            {
                Margin = 30,
                BackgroundColor = Color.White,
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(60) },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            sectorDialog.Children.Add(sectorSearchBar);
            sectorDialog.Children.Add(lblrecords);
            sectorDialog.Children.Add(popuplists);
            sectorDialog.Children.Add(sectorFooter);

            dilog_popup_sector = new Grid
            {
                BackgroundColor = transBlack,
                IsVisible = false
            };
            dilog_popup_sector.Children.Add(sectorDialog);

            Indicator = new CustomActivityIndicator
            {
                IsVisible = false,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var rootGrid = new Grid();
            rootGrid.Children.Add(MainGrid);
            rootGrid.Children.Add(dilog_popup_Country);
            rootGrid.Children.Add(dilog_popup_sector);
            rootGrid.Children.Add(Indicator);
            Content = rootGrid;

            // The names the XAML's x:Name would register, so FindByName and StyleId find them.
            RegisterNames(this, ("MainGrid", MainGrid), ("MainList", MainList), ("CountryText", CountryText), ("dropdown", dropdown),
                ("CrossImgCoun", CrossImgCoun), ("Sectortxt", Sectortxt), ("DropdownSec", DropdownSec), ("CrossImgSec", CrossImgSec),
                ("Totlecount", Totlecount), ("SellectAll", SellectAll), ("chkSelectAll", chkSelectAll), ("BookMarkChecBox", BookMarkChecBox),
                ("BookmarkCheckBox", BookmarkCheckBox), ("Downloabtn", Downloabtn), ("dilog_popup_Country", dilog_popup_Country),
                ("lblCountry", lblCountry), ("EntSearchCountry", EntSearchCountry), ("imgSearchCountry", imgSearchCountry),
                ("imgCloseCountry", imgCloseCountry), ("lblrecord", lblrecord), ("popuplist", popuplist), ("dilog_popup_sector", dilog_popup_sector),
                ("lblSector", lblSector), ("EntSearchSector", EntSearchSector), ("imgSearchSector", imgSearchSector), ("imgCloseSector", imgCloseSector),
                ("lblrecords", lblrecords), ("popuplists", popuplists), ("SelectAllCheckBox_Sector", SelectAllCheckBox_Sector), ("Indicator", Indicator));
        }

        #region Sector
        /// <summary>
        /// Joins the ticked sector names for the label. With none ticked it resets the clear and
        /// dropdown icons and returns without reloading. Otherwise it sets the static filter and
        /// the label and then starts loading.
        /// </summary>
        private async void btnSectorApply_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Records the tap as an analytics event, tagged with the page and handler it came
                // from.
                AppCenterMethods.TrackEvent("FinishButton_clicked", new Dictionary<string, string> { { "Isfrompage", "ProjectsOpportunities_ProjectsPage_btnSectorApply_Clicked" } });

                if (sectors == null)
                {
                    return;
                }
                IsSectorOpen = true;
				Task.Delay(200);
                string name = string.Join(",", sectors.Where(x => x.IsSelected).Select(x => x.SectorName).ToList());
                IsSectorOpen = false;
                // string.Join over no ticked sectors returns "", so this branch means no sector is
                // ticked. For example, ticks on "Energy" and "Water" give "Energy,Water" and take
                // the else branch.
                if (name == "" || name == string.Empty || name == null)
                {
                    CrossImgSec.IsVisible = false;
                    SelectAllCheckBox_Sector.IsChecked = false;
                    DropdownSec.IsVisible = true;
                    return;
                }
                else
                {
                    CrossImgSec.IsVisible = true;
                    DropdownSec.IsVisible = false;
                }
                EntSearchSector.Text = "";
                popuplists.ItemsSource = null;
                ProjectsPage.Selected_SectorList = sectors.Where(x => x.IsSelected).Select(x => x.SectorName).ToArray();
                Sectortxt.Text = name;
                MainList.StartLoadingDataAsync().ConfigureAwait(false);

            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex, "btnSectorApply_Clicked");
                return;
            }
        }
        bool IsSectorOpen = false;
        #endregion Sector

        /// <summary>
        /// Each country row shows only the country name, indented 10 from the left edge.
        /// </summary>
        DataTemplate CreateCountryItemTemplate()
        {
            // Builds a fresh country row each time it is called; the text is bound to the item's
            // CountryName.
            return new DataTemplate(() =>
            {
                var countryLabel = new Label
                {
                    Margin = new Thickness(10, 0, 0, 0),
                    VerticalOptions = LayoutOptions.Center
                };
                countryLabel.SetBinding(Label.TextProperty, "CountryName");

                var layout = new StackLayout { Padding = new Thickness(5) };
                layout.Children.Add(countryLabel);

                return new ViewCell { View = layout };
            });
        }

        /// <summary>
        /// Each sector row has a checkbox bound to the item's IsSelected and a label bound to
        /// SectorName.
        /// </summary>
        DataTemplate CreateSectorItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid { Padding = new Thickness(5, 0, 0, 5) };
                // The fixed 30-wide first column holds the 24x24 checkbox. The star column gives
                // the sector name the remaining width.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var selectCheckBox = new CheckBox
                {
                    StyleId = "SelectAllCheckBox_Sector",
                    HeightRequest = 24,
                    WidthRequest = 24,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                Grid.SetColumn(selectCheckBox, 0);
                // The checkbox's context is the sector row itself, so the CheckedChanged handler
                // can reach the row through the sender. The handler can also run when binding sets
                // IsChecked from an item whose IsSelected is already true, not only on taps.
                selectCheckBox.SetBinding(BindableObject.BindingContextProperty, ".");
                selectCheckBox.CheckedChanged += SectorCheckBox_CheckedChanged;
                selectCheckBox.SetBinding(CheckBox.IsCheckedProperty, "IsSelected");
                grid.Children.Add(selectCheckBox);

                var sectorLabel = new Label { HorizontalOptions = LayoutOptions.FillAndExpand };
                Grid.SetColumn(sectorLabel, 1);
                sectorLabel.SetBinding(Label.TextProperty, "SectorName");
                grid.Children.Add(sectorLabel);

                return new ViewCell { View = grid };
            });
        }

        /// <summary>
        /// Gives the scope element a new name scope and registers each pair in it, also setting
        /// StyleId to the same name, so FindByName works on views built in code.
        /// </summary>
        static void RegisterNames(Element scope, params (string Name, Element Element)[] namedElements)
        {
            Xamarin.Forms.Internals.INameScope nameScope = new Xamarin.Forms.Internals.NameScope();
            Xamarin.Forms.Internals.NameScope.SetNameScope(scope, nameScope);
            foreach (var (name, element) in namedElements)
            {
                nameScope.RegisterName(name, element);
                element.StyleId = name;
            }
        }

        /// <summary>
        /// The DataTemplate constructor takes a parameterless factory. This holder keeps the page
        /// so the factory can call the page's template method, and each call builds a fresh
        /// template and its cell.
        /// </summary>
        class CountryItemTemplate
        {
            internal ProjectsPage root;
            internal object LoadDataTemplate() => root.CreateCountryItemTemplate().CreateContent();
        }

        /// <summary>
        /// Same holder pattern as CountryItemTemplate, for the sector popup rows.
        /// </summary>
        class SectorItemTemplate
        {
            internal ProjectsPage root;
            internal object LoadDataTemplate() => root.CreateSectorItemTemplate().CreateContent();
        }

        /// <summary>
        /// One project row: a grid of caption and value cells, the row's checkbox, Read More, the
        /// bookmark and mail icons and the request text.
        /// </summary>
        class ProjectsItemTemplate
        {
            /// <summary>
            /// The page whose handlers are attached to each row's checkbox and taps, and whose
            /// resources supply the inverse converter.
            /// </summary>
            internal ProjectsPage root;

            /// <summary>
            /// Builds one row as a 7-row, 3-column grid. Rows 0 to 4 put a caption in column 0 and
            /// the value across columns 1 and 2. Row 5 holds only Read More in columns 1 and 2. Row
            /// 6 puts the icons in column 0 and the request text in columns 1 and 2.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var gray = (Color)Application.Current.Resources["gray"];
                var titleColor = (Color)Application.Current.Resources["TitleColor"];
                var mainColor = (Color)Application.Current.Resources["MainColor"];
                double smallSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));

                // The 1-unit spacing lets the light gray frame behind the grid show through as
                // lines between cells.
                var grid = new Grid { ColumnSpacing = 1, RowSpacing = 1 };
                for (int row = 0; row < 7; row++)
                {
                    grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                }
                for (int column = 0; column < 3; column++)
                {
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                }

                // Adds a bold caption cell in column 0 of the given row; the vertical option
                // places its text in the cell.
                void AddCaption(int row, string text, LayoutOptions verticalOptions)
                {
                    var caption = new StackLayout
                    {
                        BackgroundColor = Color.LightGray,
                        Padding = 10,
                        Children =
                        {
                            new Label
                            {
                                BackgroundColor = Color.LightGray,
                                FontAttributes = FontAttributes.Bold,
                                FontSize = smallSize,
                                HorizontalOptions = LayoutOptions.StartAndExpand,
                                Text = text,
                                TextColor = Color.Black,
                                VerticalOptions = verticalOptions
                            }
                        }
                    };
                    grid.Children.Add(caption, 0, row);
                }

                // Places a value in a white cell spanning columns 1 and 2 of the given row.
                void AddValue(int row, View value)
                {
                    var cell = new StackLayout { BackgroundColor = Color.White, Orientation = StackOrientation.Horizontal, Children = { value } };
                    grid.Children.Add(cell, 1, row);
                    Grid.SetColumnSpan(cell, 2);
                }

                // Creates a small label indented 10 and bound to the given path on the row item.
                Label BoundLabel(string path, Color textColor)
                {
                    var label = new Label
                    {
                        FontSize = smallSize,
                        Margin = new Thickness(10, 0, 0, 0),
                        TextColor = textColor,
                        VerticalOptions = LayoutOptions.Center
                    };
                    label.SetBinding(Label.TextProperty, path);
                    return label;
                }

                // Sr.No. with the row's checkbox
                AddCaption(0, "Sr.No.", LayoutOptions.End);
                var indexLabel = BoundLabel("RealIndex", Color.Black);
                indexLabel.FontAttributes = FontAttributes.Bold;
                indexLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
                var checkBox = new CheckBox { HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Center };
                // Two-way, so a tap writes IsSelected back to the row that GetSelectedIds and
                // CheckForSelectAll read.
                checkBox.SetBinding(CheckBox.IsCheckedProperty, "IsSelected", BindingMode.TwoWay);
                // CheckedChanged fires on any change of IsChecked, including one made through the
                // binding, so SingleCheckChanged also runs when rows are ticked in code.
                checkBox.CheckedChanged += root.SingleCheckChanged;
                var indexCell = new StackLayout { BackgroundColor = Color.White, Orientation = StackOrientation.Horizontal, Children = { indexLabel, checkBox } };
                grid.Children.Add(indexCell, 1, 0);
                Grid.SetColumnSpan(indexCell, 2);

                AddCaption(1, "Country", LayoutOptions.Center);
                var countryLabel = BoundLabel("Country", Color.Default);
                countryLabel.FontAttributes = FontAttributes.Bold;
                countryLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
                // The text colour comes from the CountryColors string set in the page callback,
                // which gives the alternating blue and orange bands.
                countryLabel.SetBinding(Label.TextColorProperty, "CountryColors");
                AddValue(1, countryLabel);

                AddCaption(2, "Project Description", LayoutOptions.Center);
                var descriptionLabel = BoundLabel("ProjectDescription", gray);
                descriptionLabel.LineBreakMode = LineBreakMode.TailTruncation;
                descriptionLabel.MaxLines = 3;
                AddValue(2, descriptionLabel);

                AddCaption(3, "Sectors", LayoutOptions.Center);
                var sectorsLabel = BoundLabel("projectSectors", gray);
                sectorsLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
                sectorsLabel.LineBreakMode = LineBreakMode.TailTruncation;
                sectorsLabel.MaxLines = 1;
                AddValue(3, sectorsLabel);

                AddCaption(4, "Total Value (US$ Million)", LayoutOptions.Center);
                AddValue(4, BoundLabel("ProjectValue", gray));

                // Read More
                var readMore = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = smallSize,
                    HorizontalOptions = LayoutOptions.End,
                    Text = "Read More",
                    TextColor = titleColor
                };
                var readMoreTap = new TapGestureRecognizer();
                readMoreTap.Tapped += root.ReadMore_Tapped;
                readMore.GestureRecognizers.Add(readMoreTap);
                var readMoreCell = new StackLayout { BackgroundColor = Color.White, HorizontalOptions = LayoutOptions.FillAndExpand, Padding = 5, Children = { readMore } };
                grid.Children.Add(readMoreCell, 1, 5);
                Grid.SetColumnSpan(readMoreCell, 2);

                // Bookmark and meeting request icons
                var bookmark = new StorageImage { VerticalOptions = LayoutOptions.Center };
                bookmark.SetBinding(StorageImage.SourceProperty, "BookmarkedImage");
                var bookmarkTap = new TapGestureRecognizer();
                bookmarkTap.Tapped += root.Bookmark_Tapped;
                bookmark.GestureRecognizers.Add(bookmarkTap);
                var sendImage = new StorageImage { VerticalOptions = LayoutOptions.Center };
                sendImage.SetBinding(StorageImage.SourceProperty, "SendImage");
                // The meeting icon is hidden for rows that are not available for meetings, using
                // the inverse converter that InitializeComponent adds to the page resources.
                sendImage.SetBinding(VisualElement.IsVisibleProperty, "IsNotAvailableForMeeting", converter: (IValueConverter)root.Resources["invertBoolenConverter"]);
                var sendTap = new TapGestureRecognizer();
                sendTap.Tapped += root.SendRequest_Tapped;
                sendImage.GestureRecognizers.Add(sendTap);
                var iconCell = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.Center,
                    Orientation = StackOrientation.Horizontal,
                    Padding = new Thickness(0, 0, 0, 10),
                    VerticalOptions = LayoutOptions.Center,
                    Children = { bookmark, sendImage }
                };
                grid.Children.Add(iconCell, 0, 6);

                var requestLabel = new Label
                {
                    FontSize = 14,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    Margin = new Thickness(0, 0, 5, 0),
                    TextColor = mainColor,
                    VerticalOptions = LayoutOptions.Center
                };
                requestLabel.SetBinding(Label.TextProperty, "RequestText");
                var requestCell = new StackLayout
                {
                    BackgroundColor = Color.White,
                    Orientation = StackOrientation.Horizontal,
                    Padding = new Thickness(0, 0, 0, 10),
                    Children = { requestLabel }
                };
                grid.Children.Add(requestCell, 1, 6);
                Grid.SetColumnSpan(requestCell, 2);

                var cell = new ViewCell
                {
                    View = new StackLayout
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Margin = new Thickness(0, 0, 0, 20),
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        Children =
                        {
                            new Frame { BackgroundColor = Color.LightGray, BorderColor = Color.LightGray, HasShadow = false, Padding = 0, Content = grid }
                        }
                    }
                };
                // Each cell gets its own name scope, so every row can register the same two names.
                RegisterNames(cell, ("Bookmark", bookmark), ("BookmarkStorageImage", sendImage));
                return cell;
            }
        }
    }
}
