using System;
using System.Linq;
using System.Threading.Tasks;
using ConclaveApp.B2B.Views;
using ConclaveApp.BusinessLogic;
using ConclaveApp.CommonUtilities;
using ConclaveApp.CustomRenderers;
using ConclaveApp.Delegates;
using ConclaveApp.Delegates.Models;
using ConclaveApp.Helpers;
using ConclaveApp.ProjectsOpportunities.Models;
using PagingList;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Internals;


namespace ConclaveApp.ProjectsOpportunities.Views
{
    public partial class ProjectsPage : BaseContentPage
    {
        private async void Downloabtn_Clicked(object sender, EventArgs e)
        {
            try
            {
                Indicator.IsVisible = true;
                var selected = await GetSelectedIds();
                if (selected != null && selected.Count() > 0)
                {
                    string mileurl = await ConclaveApp.BusinessLogic.ApiCalls.GetProjectOpportunitieDetailPdf(new ProjectOpportunityDetailsINPut
                    {
                        EventId = CommonData.EventId,
                        CallFor = "app",
                        Country = SelectedCountry,
                        Sector = Selected_SectorList,
                        ProjectId = selected
                    });
                    if (!string.IsNullOrEmpty(mileurl))
                    {
                        GeneralMethods.DownloadFileUsingNatve(mileurl, Convert.ToString(DateTime.Now.Millisecond) + System.IO.Path.GetFileName(mileurl));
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
                Indicator.IsVisible = false;
            }
        }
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

        private void SingleCheckChanged(object sender, CheckedChangedEventArgs e)
        {
            if (e.Value)
            {
                CheckForSelectAll();
            }
            else
            {
                GeneralMethods.ChangeCheckbox_wihtout_RaisingEvent(chkSelectAll, SelectAllCheckChanged);
            }
        }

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
                ApplyCheckSector(Convert.ToBoolean(e.Value));
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
        }
        private void CheckBox_CheckedChanged(object sender, TappedEventArgs e)
        {
            try
            {
                if (Convert.ToBoolean(e.Parameter))
                {
                    if (sectors.Count == sectors.Where(x => x.IsSelected).Count())
                    {
                        SelectAllCheckBox_Sector.IsChecked = true;
                    }
                }
                else
                {
                    GeneralMethods.ChangeCheckbox_wihtout_RaisingEvent(SelectAllCheckBox_Sector, SelectAllCheckBox_Sector_CheckedChanged);
                }
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
        }

        private void CheckForSelectAll()
        {
            Task.Run(() =>
            {
                bool flag = true;
                foreach (var item in MainList.IndexedItemsSource.Cast<ProjectDetail>())
                {
                    if (!item.IsSelected)
                    {
                        flag = false;
                        break;
                    }
                }
                if (flag)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        chkSelectAll.IsChecked = true;
                    });
                }

            });
        }
        private async void TapGestureRecognizer_Tapped_11(object sender, EventArgs e)
        {
            try
            {
                var uiimg = sender as StorageImage;
                if (uiimg.BindingContext is ProjectDetail data)
                {
                    data.IsBookmarked = !data.IsBookmarked;
                    await ConclaveApp.Delegates.ApiCalls.BookMarkDelegate(0, data.IsBookmarked ? 1 : 0, Convert.ToString(CommonData.EventId), Convert.ToInt32(data.ProjectId));
                    uiimg.Source = data.IsBookmarked ? "bookmark3.png" : "bookmark2.png";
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

        private async void TapGestureRecognizer_Tapped_12(object sender, EventArgs e)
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

        private async void TapGestureRecognizer_Tapped_13(object sender, EventArgs e)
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
    }
}
