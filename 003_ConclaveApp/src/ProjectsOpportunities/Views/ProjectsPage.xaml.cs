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

namespace ConclaveApp.ProjectsOpportunities.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProjectsPage : BaseContentPage
    {
        public static ProjectsPage projectsPage;
        public static string[] Selected_SectorList;
        private List<ProjectDetail> ProjectDetail = new List<ProjectDetail>();
        private List<Country> countries = new List<Country>();
        private List<Sector> sectors = new List<Sector>();
        private int? SelectedCountry;
        public static int sectorId;
        private bool ShowContactDetail;
        private int TabId;
        private int TotleCount;
        private List<int> ProjectId = new List<int>();
        private int i;
        private bool IsAlternative;
        private string LastCountry;
        public static bool CallFirstTime;
        private bool IsSelectedForAll = false;
        string chkCallFor = "Parent";
        string chkCallForsec = "Parentsec";
        private int PageSize = 10;
        private const string AllIdText = "All";
        private readonly int? regId = null;
        private bool IsBookMarked;
        private bool BookmarkedCheck;
        public ProjectsPage(TabDetail tab, bool _ShowContactDetail = false, int? RegId = null)
        {
            InitializeComponent();
            CallFirstTime = true;
            Title = tab.TabName;
            TabId = tab.TabId;
            ShowContactDetail = _ShowContactDetail;
            GetSector_Country();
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
                    await Task.WhenAll(MainList.StartLoadingDataAsync(), GetSector_Country());
                    MainList.IsRefreshing = false;
                    ChangeLabelSelectedText();
                }
                catch(Exception ex)
                {
                    AppCenterMethods.TrackError(ex);
                }
            });

            MainList.LoadingChanged += (object _, bool e) =>
            {
                if (!e)
                {
                    MainList.IndexedItemsSource.ApplyNoRecord(MainList, "NoRecord.png", "No Records Found");
                }

                SellectAll.IsVisible = TotleCount > 1;
                Downloabtn.IsVisible = TotleCount > 0;
                Totlecount.Text = $"Total Projects ({TotleCount})";
                Totlecount.IsVisible = TotleCount == 0 ? false : true;

                Device.BeginInvokeOnMainThread(() =>
                {
                    Indicator.IsVisible = e;
                });
            };

            MainList.ItemSourceFunc += (Pageindex, token) =>
            {
                try
                {
                    ProjectOpportunitie data = ApiCalls.GetProjectOpportunitieData(
                        new ProjectOpportunityDetailsINPut()
                        {
                            EventId = ConclaveApp.CommonUtilities.CommonData.EventId,
                            CallForDataType = "list",
                            DataListId = TabId,
                            PageIndex = Pageindex,
                            PageSize = PageSize,
                            CallFor = "app",
                            Country = SelectedCountry,
                            Sector = Selected_SectorList,
                            RegId = regId,
                            IsBookMarked = IsBookMarked
                        }).GetAwaiter().GetResult();

                    TotleCount = data.count.DetailCount;
                    if (data?.ProjectDetail == null)
                    {
                        return null;
                    }

                    foreach (ProjectDetail item in data.ProjectDetail)
                    {
                        if (LastCountry != item.CountryName)
                        {
                            IsAlternative = !IsAlternative;
                            LastCountry = item.CountryName;
                        }

                        item.CountryColors = GetColor(IsAlternative);
                    }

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
            regId = RegId;
        }

        string GetColor(bool _IsAlternative) => _IsAlternative ? "#0000FF" : "#FF8C00";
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
                popuplist.ItemsSource = countries = opportunitiesDetails.countries;
                popuplists.ItemsSource = sectors = opportunitiesDetails.Sectors;
            }
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            try
            {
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

        public async Task ResetList()
        {
            IsSelectedForAll = false;
            SelectAllCheckBox_Sector.IsChecked = false;
            ApplyCheckSector(false);
            MainList.ResetList();
            await MainList.StartLoadingDataAsync();

            if(Selected_SectorList!=null && Selected_SectorList.ToList().Count > 0)
            {
                                 sectors.Where(w => w.SectorId == sectorId).ToList().ForEach(s => s.IsSelected = true);
                DropdownSec.IsVisible = false;
                CrossImgSec.IsVisible = true;
                ChangeLabelSelectedText();
            }
        }

        protected override Task LoadDataAsync()
        {
            return Task.CompletedTask;
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            dilog_popup_Country.IsVisible = true;
        }

        private void EntSearchCountry_TextChanged(object sender, TextChangedEventArgs e)
        {
            lblrecord.IsVisible = false;
            popuplist.IsVisible = true;
            if (string.IsNullOrEmpty(EntSearchCountry.Text))
            {
                popuplist.ItemsSource = countries;
            }
           var filteredObj= countries.Where(x => x.CountryName.ToLower().Contains(EntSearchCountry.Text.ToLower()));
            popuplist.ItemsSource = filteredObj;
            if(filteredObj.ToList().Count == 0)
            {
                popuplist.IsVisible = false;
                lblrecord.IsVisible = true;
            }
        }

        private void TapGestureRecognizer_Tapped_3(object sender, EventArgs e)
        {
            EntSearchCountry.Text = "";
            lblCountry.IsVisible = false;
            imgSearchCountry.IsVisible = false;
            EntSearchCountry.IsVisible = true;
            imgCloseCountry.IsVisible = true;
            EntSearchCountry.Focus();
        }

        private void TapGestureRecognizer_Tapped_4(object sender, EventArgs e)
        {
            lblCountry.IsVisible = true;
            EntSearchCountry.IsVisible = false;
            imgSearchCountry.IsVisible = true;
            imgCloseCountry.IsVisible = false;
            EntSearchCountry.Text = "";
        }

        private void TapGestureRecognizer_Tapped_Country(object sender, EventArgs e)
        {
            dilog_popup_Country.IsVisible = false;
        }

        private async void Popuplist_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                var selectedobj = e.SelectedItem as Country;
                if (selectedobj == null)
                {
                    return;
                }
                SelectedCountry = selectedobj.CountryId;
                CountryText.Text = selectedobj.CountryName;
                dilog_popup_Country.IsVisible = false;
                popuplist.SelectedItem = null;
                MainList.ResetList();
                await MainList.StartLoadingDataAsync();
                CrossImgCoun.IsVisible = true;
                dropdown.IsVisible = false;
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
        }

        private void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
            EntSearchSector.Text = "";
            lblSector.IsVisible = false;
            imgSearchSector.IsVisible = false;
            EntSearchSector.IsVisible = true;
            imgCloseSector.IsVisible = true;
            EntSearchSector.Focus();
        }

        private void TapGestureRecognizer_Tapped_2(object sender, EventArgs e)
        {
            lblSector.IsVisible = true;
            EntSearchSector.IsVisible = false;
            imgSearchSector.IsVisible = true;
            imgCloseSector.IsVisible = false;
            EntSearchSector.Text = "";
        }

        private void TapGestureRecognizer_Tapped_5(object sender, EventArgs e)
        {
            dilog_popup_sector.IsVisible = true;
        }

        private async void TapGestureRecognizer_Tapped_6(object sender, EventArgs e)
        {
            try
            {
                Selected_SectorList = sectors?.Where(z => z.IsSelected)?.Select(z => z.SectorName)?.ToArray();
                dilog_popup_sector.IsVisible = false;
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

        private void TapGestureRecognizer_Tapped_7(object sender, EventArgs e)
        {
            dilog_popup_sector.IsVisible = false;
            ChangeLabelSelectedText();
        }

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

        private async void TapGestureRecognizer_Tapped_8(object sender, EventArgs e)
        {
           var OpportunityData = (sender as Label).BindingContext as ProjectDetail;
           if (OpportunityData != null)
           {
               await Navigation.PushAsync(new ProjectsDetailsPage(OpportunityData, ShowContactDetail));
          }            
        }
        
        private async void TapGestureRecognizer_Tapped_9(object sender, EventArgs e)
        {
                        await MainList.GetMorePagesAsync(true);
        }

        private async void TapGestureRecognizer_Tapped_10(object sender, EventArgs e)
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

        private async Task ApplyCheck(bool IsChecked)
        {
            var items = await Task.Run(() =>
                   MainList.IndexedItemsSource
                        .Cast<ProjectDetail>().ToList());
            items.ForEach(x => x.IsSelected = IsChecked);
        }

        private Task<string[]> GetSelectedIds() =>
            Task.Run(() =>
            {
                var ids = new List<string>();
                var CastItems = MainList.IndexedItemsSource.Cast<ProjectDetail>();

                if (IsSelectedForAll)
                {
                    ids.Add(AllIdText);
                }

                foreach (var item in CastItems.Where(x => !x.IsSelected.Equals(IsSelectedForAll)))
                {
                    ids.Add(item.ProjectId);
                }

                return ids.ToArray();
            });
    }
}
