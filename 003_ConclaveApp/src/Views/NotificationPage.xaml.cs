/*
 * Shows a paged, searchable list of notifications for the current event. The constructor wires the
 * list's refresh command, loading indicator and page source, and each page is fetched through
 * ApiCalls.GetNotification with the shared SearchText field as the title filter. Refresh and
 * search set SearchText first, then reset the list and start loading, so every later page uses the
 * new filter. Tapping an item shows its text in an alert, and errors are passed to
 * AppCenterMethods.TrackError.
 */
using ConclaveApp.BusinessLogic;
using ConclaveApp.CommonUtilities;
using ConclaveApp.Helpers;
using ConclaveApp.Models;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ConclaveApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationPage : BaseContentPage
    {
        /// <summary>
        /// Title filter read by the page source on every fetch; empty means no filter.
        /// </summary>
        string SearchText = string.Empty;
        public NotificationPage()
        {
            InitializeComponent();

            MainList.RefreshCommand = new Command(async () =>
            {
                try
                {
                    SearchText = string.Empty;
                    MainList.ResetList();
                    // Stops the pull-to-refresh spinner at once, because progress is shown through
                    // Indicator in LoadingChanged.
                    MainList.IsRefreshing = false;
                    await MainList.StartLoadingDataAsync().ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    AppCenterMethods.TrackError(ex);
                }
            });

          
            MainList.LoadingChanged += (_, e) =>
            {
                // e is true while loading; when it turns false, ApplyNoRecord gets the list,
                // placeholder image and message.
                Indicator.IsVisible = e;
                if (!e)
                {
                    MainList.IndexedItemsSource.ApplyNoRecord(MainList, "NoRecord.png", "No Records Found");
                }
            };

            MainList.ItemSourceFunc += (Pageindex, token) =>
            {
                // Blocks on Result so the page can be returned synchronously; the page size is
                // fixed at 10 and the page index comes from the list.
                return ApiCalls.GetNotification(new NotificationInput()
                {
                    EventId = CommonData.EventId,
                    PageSize = 10,
                    PageIndex = Pageindex,
                    Title = SearchText
                }).Result;
            };
        }

        protected override async System.Threading.Tasks.Task LoadDataAsync()
        {
            try
            {
                await MainList.StartLoadingDataAsync().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }           
        }

        private async void MainList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Tapped items that are not Notifications are ignored.
            if (e.Item is Notifications selectedItem)
            {
                await DisplayAlert("Message", selectedItem.Notification, "OK");
            }
        }

        private async void MainSearchBar_SearchButtonPressed(object sender, EventArgs e)
        {
            try
            {
                // Blank or whitespace text clears the filter and reloads everything instead of
                // searching for spaces.
                if (string.IsNullOrWhiteSpace(MainSearchBar.Text))
                {
                    SearchText = string.Empty;
                    MainList.ResetList();
                    await MainList.StartLoadingDataAsync().ConfigureAwait(false);
                    return;
                }
                SearchText = MainSearchBar.Text;
                MainList.ResetList();
                await MainList.StartLoadingDataAsync();
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
            finally
            {
                // Hides the indicator whether the search finished or threw.
                Indicator.IsVisible = false;
            }           
        }

        private async void MainSearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Only clearing the box reloads; non-blank text waits for the search button.
                if (string.IsNullOrWhiteSpace(MainSearchBar.Text))
                {
                    SearchText = string.Empty;
                    MainList.ResetList();
                    await MainList.StartLoadingDataAsync().ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }   
        }
    }
}
