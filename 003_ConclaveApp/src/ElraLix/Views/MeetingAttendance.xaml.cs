/*
 * Shows a list that fills itself through MainList: the page hands it a fetch function, reacts to
 * its loading state and wires pull-to-refresh. Loading starts from LoadDataAsync, and each fetch
 * passes the list's page index and a page size of ten to the API.
 */
using ConclaveApp.BusinessLogic;
using ConclaveApp.Helpers;
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElraLix.Views
{
    /// <summary>
    /// Menu Meeting Attendance: the server's meeting attendance records (name and time), ten a page.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MeetingAttendance : ConclaveApp.Helpers.BaseContentPage
    {
        private const int PageSize = 10;

        public MeetingAttendance()
        {
            InitializeComponent();
            MainList.LoadingChanged += (object _, bool e) =>
            {
                // The indicator follows the loading flag; once loading ends, ApplyNoRecord gets
                // the list with the image and text for the empty case.
                Indicator.IsVisible = e;
                if (!e)
                {
                    MainList.IndexedItemsSource.ApplyNoRecord(MainList, "NoRecord.png", "No Records Found");
                }
            };
            // The API task is waited on synchronously because this function returns the result
            // itself rather than a task.
            MainList.ItemSourceFunc += (int pageIndex, CancellationTokenSource token) =>
                ApiCalls.GetMeetingAttendance(pageIndex, PageSize).GetAwaiter().GetResult();
            MainList.RefreshCommand = new Command(async () =>
            {
                try
                {
                    // Reset before reloading, so a refresh loads the list anew instead of adding
                    // to what is shown.
                    MainList.ResetList();
                    await MainList.StartLoadingDataAsync();
                }
                catch (Exception ex)
                {
                    AppCenterMethods.TrackError(ex);
                }
                finally
                {
                    // In finally so the refresh spinner stops even when loading throws.
                    MainList.IsRefreshing = false;
                }
            });
        }

        protected override Task LoadDataAsync()
        {
            return MainList.StartLoadingDataAsync();
        }
    }
}
