/*
 * Shows the current event's SMS and email messages in a paged list, fetching pages of ten from an
 * API call keyed by the event id. Pull-to-refresh clears the list and reloads it from the start.
 * Load state changes toggle the busy indicator and refresh spinner, and the no-records placeholder
 * is applied once loading stops. Tapping a message opens a popup bound to it, and a tap gesture
 * hides the popup.
 */
using ConclaveApp.B2B.Models;
using ConclaveApp.Helpers;
using PagingList;
using System;
using System.Linq;
using System.Threading.Tasks;
using ConclaveApp.CommonUtilities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace ConclaveApp.B2B.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SmsAndEmailList : BaseContentPage
    {
        public SmsAndEmailList()
        {
            InitializeComponent();
            Title = "Information from Event Coordinator";
            MainList.RefreshCommand = new Command(async () =>
            {
                try
                {
                    MainList.ResetList();
                    await MainList.StartLoadingDataAsync().ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    ex.TrackError();
                }
            });
            MainList.LoadingChanged += (_, e) =>
            {
                Indicator.IsVisible = e;
                if (!e)
                {
                    MainList.IndexedItemsSource.ApplyNoRecord(MainList, "NoRecord.png",
                        "No Records Found");
                }

                // Set on the main thread because loading resumes after ConfigureAwait(false), so
                // this event may be raised off the UI thread.
                Device.BeginInvokeOnMainThread(() => { MainList.IsRefreshing = e; });
            };

            // The page number comes from the list and the page size is fixed at ten; Result blocks
            // until the API call returns.
            MainList.ItemSourceFunc += (Pageindex, token) => ApiCalls.GetEmailSmsList(CommonData.EventId, Pageindex, 10).Result;
        }

        protected override async Task LoadDataAsync()
        {
            try
            {
                await MainList.StartLoadingDataAsync().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                ex.TrackError();
            }
        }

        void MainList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                var listItem = e.Item as SMSEmailList;
                // A tapped item of any other type leaves the popup closed.
                if(listItem!=null)
                {
                    ViewPopUp.IsVisible = true;
                    PopDescripstion.BindingContext = listItem;
                }
            }
            catch (Exception ex)
            {
                ex.TrackError();
            }
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            ViewPopUp.IsVisible = false;
        }
    }
}
