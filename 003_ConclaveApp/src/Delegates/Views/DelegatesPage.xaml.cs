using ConclaveApp.B2B.Delegates.Model;
using ConclaveApp.B2B.Views;
using ConclaveApp.CommonUtilities;
using ConclaveApp.CommonUtilities.Interface;
using ConclaveApp.CustomRenderers;
using ConclaveApp.Delegates;
using ConclaveApp.Delegates.Models;
using ConclaveApp.Helpers;
using ConclaveApp.MyInterests.Models.DataModel;
using ConclaveApp.PagingLists;
using ConclaveApp.PhotoGallery;
using ConclaveApp.Profile.Models;
using ConclaveApp.Resources.Styles;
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
using ConclaveApp.CommonResources;
using System.Net.Http;
using ConclaveApp.Views.OpenDaySchedule;
using ElraLix.Delegates.Views;
using Rg.Plugins.Popup.Extensions;

namespace ConclaveApp.Delegates.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DelegatesPage : BaseContentPage
    {
        List<BtnList> _MainbtnLists;
        public Command<DelegatesModel> SendMeetingRequestCommand { get; }

        bool _IsMeetingBookmarkVisiable = true;

        public DelegatesPage(int tabId, List<BtnList> btnLists, ApiParamaterModel apiParamaterModel, bool _IsBookMask = false, bool? AttedanceType = null, string EventDate = null, bool _BookmarkOption = true)
        {
            InitializeComponent();
         
            this.ToolbarItems.Clear();

            _IsMeetingBookmarkVisiable = BookmarkedCheckBox.IsVisible = _BookmarkOption;

            _apiParamater = apiParamaterModel;

            _MainbtnLists = btnLists;

            ApiParamater.ParticipantTypeId = tabId;

            ApiParamater.EventDate = EventDate;

            ApiParamater.AttedanceType = AttedanceType;

            IsBookMask = BookmarkedCheck = ApiParamater.IsShortList = _IsBookMask;

            BookMarkChecBox.Source = _IsBookMask ? "bookmark3.png" : "bookmark2.png";

            MainSearchBar.Text = ApiParamater.Name;

            SendMeetingRequestCommand = new Command<DelegatesModel>(async id => await SendMeetingRequest(id));

            btnProfile.BindingContext = btnLists[0];

            btnList.BindingContext = btnLists[1];

            MainListView.RefreshCommand = new Command(() =>
            {
                LastPageIndex = 0;

                if (AttedanceType == true)
                {
                    MainListView.IsRefreshing = false;

                    MainListView.ResetList();

                    MainListView.StartLoadingData();

                    return;
                }

                MainListView.IsRefreshing = false;

                IsSelectedForAll = false;

                SearchFor = string.Empty;

                MainSearchBar.Text = string.Empty;

                chkSelectAll.IsChecked = false;

                MainListView.ResetList();

                MainListView.StartLoadingData();
            });


            MainListView.LoadingChanged += (s, e) =>
            {
                Indicator.IsVisible = e;


                string _Message = BookmarkedCheck ? "No bookmarked delegate found" : "No record found";


                if (!e)
                {
                    MainListView.IndexedItemsSource.ApplyNoRecord(MainListView, "NoRecord.png", _Message);
                }

                StkSelect.IsVisible = TotleCount > 1;

                Totle.Text = $"Total Projects ({TotleCount})";

                Totle.IsVisible = TotleCount != 0;
            };


            MainListView.ItemSourceFunc += GetList;

            MainListView.StartLoadingData();

        }


        private Task SendMeetingRequest(DelegatesModel baseDelegateModel)
        {
            if (baseDelegateModel.IsSended)
                return Navigation.PushAsync(new SendMeetingRequestPage(baseDelegateModel));
            else
                return Task.CompletedTask;
        }


        #region Pagination




        ApiParamaterModel _apiParamater { get; set; }
        public ApiParamaterModel ApiParamater
        {
            get
            {
                return _apiParamater ?? (_apiParamater = new ApiParamaterModel { EventId = CommonData.EventId });
            }
            set
            {
                _apiParamater = value;
            }
        }

        string searchFor;
        public string SearchFor
        {
            get => searchFor;
            set => ApiParamater.Name = ApiParamater.Country = ApiParamater.Sector = searchFor = value;
        }

        int TotleCount;


        private async void MainListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                if (e.SelectedItem is DelegatesModel _delegatesmodel)
                {
                    Indicator.IsVisible = true;

                    MainListView.SelectedItem = null;
                    await Navigation.PushAsync(new DelegateProfilePage(_delegatesmodel.RegId, _IsMeetingBookmarkVisiable));
                    Indicator.IsVisible = false;

                }

            }
            catch (Exception ex)
            {
                ex.TrackError();
            }
        }

        void DowloadClickEvent(object sender, EventArgs e)
        {
            DownloadPDF(string.Empty);
        }
        private void MainSearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {

            if (string.IsNullOrWhiteSpace(MainSearchBar.Text))
            {
                chkSelectAll.IsChecked = false;

                SearchFor = null;

                LastPageIndex = 0;

                MainListView.ResetList();

                MainListView.StartLoadingData();
            }
        }

        private void SearchBar_SearchButtonPressed(object sender, EventArgs e)
        {
            try
            {
                LastPageIndex = 0;

                SearchFor = MainSearchBar.Text.ToLower();

                MainListView.ResetList();

                MainListView.StartLoadingData();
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

        public async void DownloadPDF(string CallFor)
        {
            List<string> DelegateList = await GetSelectedIds();

            var Message = CallFor.ToLower() == "profile" ? _MainbtnLists[1].WarningAlert : _MainbtnLists[0].WarningAlert;


            try
            {
                if (DelegateList != null && DelegateList.Count > 0)
                {
                    var _Path = await ApiCalls.DownloadDelegateDataPdf(CommonData.EventId, ApiParamater.ParticipantTypeId.ToString(), DelegateList.ToArray(), CallFor, "app", SearchFor);

                    if (!string.IsNullOrEmpty(_Path))
                    {
                        _Path.ToString().DownloadFileUsingNatve(Path.GetFileName(DateTime.Now.Millisecond + _Path));
                    }
                }
                else
                {
                    await App.Current.MainPage.DisplayAlert("", Message, "ok");
                }
            }
            catch (Exception ex)
            {
                ex.TrackError();
            }
        }

        int LastPageIndex = 0;

        List<DelegatesModel> GetList(int pageIndex)
        {
            if (LastPageIndex != pageIndex)
            {
                ApiParamater.PageIndex = LastPageIndex = pageIndex;

                DelegateMainModelApp ItemModel = ApiCalls.GetDelegateData(ApiParamater);

                if (IsSelectedForAll)
                {
                    ItemModel.B2BdelegateModelApp.ForEach(x => x.IsSelected = IsSelectedForAll);
                }

                TotleCount = ItemModel.ListCount;

                return ItemModel.B2BdelegateModelApp;
            }

            return null;
        }

        async Task ApplyCheck(bool IsChecked)
        {
            var list = await Task.Run(
            () => MainListView.IndexedItemsSource.Cast<DelegatesModel>().ToList()
            );

            list.ForEach(x => x.IsSelected = IsChecked);
        }

        bool IsSelectedForAll = false;

        const string AllIdText = "All";
        Task<List<string>> GetSelectedIds()
        {
            return Task.Run(() =>
            {
                List<string> Delegates = new List<string>();

                var List = MainListView.IndexedItemsSource.Cast<DelegatesModel>();

                if (IsSelectedForAll)
                {
                    Delegates.Add(AllIdText);
                }

                foreach (var item in List.Where(x => x.IsSelected != IsSelectedForAll))
                {
                    Delegates.Add(item.RegId.ToString());
                }

                return Delegates;
            });
        }

        private void Checkbox_IsCheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            try
            {
                if (!e.Value)
                {
                    chkSelectAll.ChangeCheckbox_wihtout_RaisingEvent(SelectAllCheckChanged, false);
                }
            }
            catch (Exception ex)
            {
                ex.TrackError();
            }
        }

        private async void SelectAllCheckChanged(object sender, CheckedChangedEventArgs e)
        {
            try
            {
                var Value = e.Value;

                Indicator.IsVisible = true;

                IsSelectedForAll = Value;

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

        bool BookmarkedCheck;
        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)//booKMask
        {
            var result = sender as StorageImage;

            var data = result.BindingContext as DelegatesModel;
            if (data != null)
            {
                data.IsBookmarked = !data.IsBookmarked;

                await ApiCalls.BookMarkDelegate(data.RegId, data.IsBookmarked ? 1 : 0, Convert.ToString(CommonData.EventId));

                result.Source = data.IsBookmarked ? "bookmark3.png" : "bookmark2.png";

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

        protected override Task LoadDataAsync()
        {
            return Task.CompletedTask;
        }

        private async void ProjectCountClicked(object sender, EventArgs e)
        {
            try
            {
                if ((sender is View view) && view.BindingContext is DelegatesModel data)
                {
                    int value = data.RegId;

                    await Navigation.PushAsync(new ProjectOpportunitiesTab(true, value) { Title = "Project Opportunities" }).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                ex.TrackError();
            }
        }

        private void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
            try
            {
                LastPageIndex = 0;

                BookmarkedCheck = ApiParamater.IsShortList = !BookmarkedCheck;

                BookMarkChecBox.Source = ApiParamater.IsShortList ? "bookmark3.png" : "bookmark2.png";

                BookmarkCheckBox.Text = BookmarkedCheck ? "Showing bookmarked delegate\n(Tap again for all delegate)" : "Tap here for bookmarked delegate";

                MainListView.ResetList();

                MainListView.StartLoadingData();
            }
            catch (Exception ex)
            {
                ex.TrackError();
            }
        }
    }
}
