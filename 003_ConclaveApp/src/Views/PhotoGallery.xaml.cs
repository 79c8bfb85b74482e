/*
 * Shows a paged photo gallery for the current event, with pull-to-refresh and a loading indicator.
 * The constructor wires the list's refresh command, loading-state handler and page source, and
 * LoadDataAsync starts the first load.
 */
using ConclaveApp.BusinessLogic;
using ConclaveApp.CommonUtilities;
using ConclaveApp.Helpers;
using ConclaveApp.Models;
using PagingList;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ConclaveApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhotoGallery : BaseContentPage
    {
        public PhotoGallery ()
		{
			InitializeComponent ();

            MainList.RefreshCommand = new Command(async ()=> {

                try
                {
                    // Clears loaded items and stops the pull spinner before reloading, so refresh
                    // restarts from the first page; failures are only tracked.
                    MainList.ResetList();
                    MainList.IsRefreshing = false;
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

                // Runs when loading stops, passing the empty-state image and text to
                // ApplyNoRecord.
                if (!e)
                {
                    MainList.IndexedItemsSource.ApplyNoRecord(MainList, "NoRecord.png", "No Records Found");
                }
            };
            // Each page request asks for 10 items of the current event at the given index and
            // blocks until the API result arrives.
            MainList.ItemSourceFunc += (Pageindex, token) => ApiCalls.GetPhotoGallery(new PhotoGaleryInput
            {
                EventId = CommonData.EventId,
                PageIndex = Pageindex,
                PageSize = 10
            }).GetAwaiter().GetResult();
        }
        protected async override Task LoadDataAsync()
        {
            try
            {
                // Failures here are tracked rather than thrown to the caller.
                await MainList.StartLoadingDataAsync().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                ex.TrackError();
            }
        }
    }
}
