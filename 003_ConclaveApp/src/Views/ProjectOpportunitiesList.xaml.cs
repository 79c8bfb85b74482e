/*
 * Shows one tab's paged list of project opportunity summaries for the current event, with the API
 * called for pages of ten as the paging list requests them. The constructor wires the list's
 * loading indicator, page-fetch function and pull-to-refresh command. LastPageIndex is shared
 * between the fetch function and the refresh command: it blocks a repeat fetch of the same page
 * and is cleared on refresh. Tapping a row toggles its detail panel, and tapping a sector stores
 * that sector on ProjectsPage and asks the tabs to change.
 */
using ConclaveApp.BusinessLogic;
using ConclaveApp.CommonUtilities;
using ConclaveApp.Helpers;
using ConclaveApp.ProjectsOpportunities.Models;
using ConclaveApp.ProjectsOpportunities.Views;
using PagingList;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ConclaveApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProjectOpportunitiesList : BaseContentPage
    {
        public static string _SelectSectors = string.Empty;
        public static ProjectOpportunitiesList projectOpportunities;
        private int TabID;
        private int TotalCount;
        private int LastPageIndex;
        public ProjectOpportunitiesList(TabDetail tabDetail)
        {
            InitializeComponent();
            Title = tabDetail.TabName;
            TabID = tabDetail.TabId;
            ProjectSummaryList.LoadingChanged += (_, e) =>
            {
                Indicator.IsVisible = e;
                if (!e)
                {
                    ProjectSummaryList.IndexedItemsSource.ApplyNoRecord(ProjectSummaryList, "NoRecord.png", "No Records Found");
                }
            };
            // The API task is waited on with GetAwaiter().GetResult(), so the fetch finishes
            // before this function returns. A request for the same index as the last fetched one
            // returns null; for example, page 2 asked for twice in a row is fetched only the first
            // time.
            ProjectSummaryList.ItemSourceFunc += (int pageIndex, CancellationTokenSource token) =>
            {
                if (LastPageIndex != pageIndex)
                {
                    LastPageIndex = pageIndex;

                    var Data = ApiCalls.GetProjectOpportunitieData(new ProjectOpportunityDetailsINPut()
                    { EventId = CommonData.EventId, CallForDataType = "list", DataListId = TabID, PageIndex = pageIndex, PageSize = 10, CallFor = "app" }).GetAwaiter().GetResult();
                    // TotalCount is overwritten with the summary count from each response.
                    TotalCount = Data.count.SummaryCount;
                    return Data.ProjectSummaryDetails;
                }
                return null;
            };
            ProjectSummaryList.RefreshCommand = new Command(async () =>
            {
                try
                {
                    // Resetting to 0 lets the first page pass the repeat check again after
                    // ResetList.
                    LastPageIndex = 0;
                    ProjectSummaryList.ResetList();
                    await ProjectSummaryList.StartLoadingDataAsync();
                    ProjectSummaryList.IsRefreshing = false;
                }
                catch (Exception ex)
                {
                    AppCenterMethods.TrackError(ex);
                }
            });
            StorageTapCommand = new Command(ToggleDetails);
            base.OnAppearing();
        }
        protected override async Task LoadDataAsync()
        {
            try
            {
                // With ConfigureAwait(false), the continuation need not return to the UI thread;
                // only error tracking follows it.
                await ProjectSummaryList.StartLoadingDataAsync().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
        }
        public Command StorageTapCommand { get; set; }
        void ToggleDetails(object parameter)
        {
            try
            {
                // The row is searched for the elements named "OpenClose" and "popup"; if the
                // parameter is not such a view, the resulting exception is caught and tracked.
                var row = parameter as View;
                var openCloseIcon = row.FindByName<CustomRenderers.StorageImage>("OpenClose");
                var details = row.FindByName<View>("popup");
                details.IsVisible = !details.IsVisible;
                // The list is told to resize after the visibility change so the row's height
                // follows the shown or hidden panel.
                ProjectSummaryList.InvokeForceUpdateReSizeEvent();
                openCloseIcon.Source = details.IsVisible ? "Minus.png" : "Add.png";
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
        }
        private void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
            try
            {
                var summary = (sender as View).BindingContext as ProjectSummaryDetail;
                if (summary != null)
                {
                    // The tapped sector is stored as a one-item selection with its id before the
                    // tab change is requested.
                    ProjectsPage.Selected_SectorList = new[] { summary.ProjectSector };
                    ProjectsPage.sectorId = summary.SectorId;
                    ProjectOpportunitiesTab.ChangeTabForSectorClick();
                }
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
        }
    }
}
