/*
 * Shows the current event's sponsors in a list. LoadDataAsync fetches them by CommonData.EventId,
 * gives the Diamond Sponsor and Conclave Partner categories white text, binds the list to MainList
 * and passes it to GeneralMethods.ApplyNoRecord with a placeholder image and message.
 * Pull-to-refresh runs the same load and then ends the refresh state. Tapping a sponsor opens its
 * link. Each handler reports exceptions to AppCenterMethods.TrackError instead of rethrowing them.
 */
using ConclaveApp.BusinessLogic;
using ConclaveApp.CommonUtilities;
using ConclaveApp.Helpers;
using ConclaveApp.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace ConclaveApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Sponsorship : BaseContentPage
    {
        public ObservableCollection<string> DotImage = new ObservableCollection<string>();
        public Sponsorship()
        {
            InitializeComponent();
        }
        protected override async Task LoadDataAsync()
        {
            try
            {
                // The indicator is hidden again in the finally block, so it clears even when the
                // fetch throws.
                Indicator.IsVisible = true;

                List<RealModelSponser> sponsors = await ApiCalls.GetSponsors(CommonData.EventId);

                // A null result skips recoloring; sponsors in other categories keep the model's
                // default color.
                sponsors?.ForEach(x =>
                {
                    if (x.Category.Equals("Diamond Sponsor"))
                    {
                        x.TextColor = "#ffffff";
                    }

                    if (x.Category.Equals("Conclave Partner"))
                    {
                        x.TextColor = "#ffffff";
                    }
                });

                MainList.ItemsSource = sponsors;

                // Applying No Record when they are empty...
                GeneralMethods.ApplyNoRecord(sponsors, MainList, "NoRecord.png", "No Records Found");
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

        private async void MainList_Refreshing(object sender, EventArgs e)
        {
            try
            {

                await LoadDataAsync();

                // LoadDataAsync catches its own errors, so this normally runs even when the fetch
                // fails.
                MainList.IsRefreshing = false;
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
        }

        private void MainList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                // The pattern match ignores a null item or any item that is not a sponsor.
                if (e.Item is RealModelSponser sponsor)
                {
                    GeneralMethods.OpenLink(sponsor.NavigationLink);
                }
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
        }
    }
}
