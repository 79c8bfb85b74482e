/*
 * Loads a schedule for CommonData.EventId each time the page appears. It fills a horizontal list
 * with the model's PSLists groups and the main list with the program items of the selected group.
 * LoadData stores the fetched model in the shared ScheduleModel field and selects a group by
 * index. Selecting a group restyles its row and swaps MainList's source, and pull-to-refresh
 * reloads while keeping the current group's position. A tap downloads a PDF on a background
 * thread, and every handler reports failures through AppCenterMethods.TrackError instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ConclaveApp.B2B.MySchedule.Models;
using ConclaveApp.CommonUtilities;
using ConclaveApp.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ConclaveApp.B2B.MySchedule.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MySchedulePage : ContentPage
    {
        #region Properties

        public string AttachmentUrl { get; private set; }

        ScheduleModel ScheduleModel;
        /// <summary>
        /// Row layout of the currently highlighted group, kept so the next selection can return its
        /// children to the Normal state.
        /// </summary>
        Layout<View> LastSelectedView;
        #endregion
        public MySchedulePage()
        {
            InitializeComponent();
            // Runs on every appearance, so coming back to the page refetches the data and resets
            // the selection to the first group.
            this.Appearing += async (s, e) => await LoadData();
        }
        private async Task LoadData(int selectedIndex = 0)
        {
            try
            {
                Indicator.IsVisible = true;
                ScheduleModel = await ApiCalls.GetMySchedule(CommonData.EventId);
                // The empty case covers a null model, no groups, or a first group whose item list
                // is empty; a null item list in the first group compares as false and falls
                // through to the normal path.
                if (ScheduleModel?.PSLists == null || ScheduleModel.PSLists.Count < 1 || ScheduleModel.PSLists.FirstOrDefault()?.ProgramScheduleListModels?.Count < 1)
                {
                    DownloadLabel.IsVisible = horizontalListView.IsVisible = false;
                    MainList.ItemsSource = null;
                    GeneralMethods.ApplyNoRecord<string>(null, MainList, "NoRecord.png", "No Records Found");
                    return;
                }
                DownloadLabel.IsVisible = horizontalListView.IsVisible = true;

                horizontalListView.ItemsSource = ScheduleModel.PSLists;
                // Setting SelectedItem raises ItemSelected, which highlights the row and fills
                // MainList; an index past the end gives null, so nothing is selected.
                horizontalListView.SelectedItem = ScheduleModel.PSLists.ElementAtOrDefault(selectedIndex);
                OnPropertyChanged("AttachmentUrl");

                GeneralMethods.ApplyNoRecord<ProgramScheduleListModel>(ScheduleModel?.PSLists?.ElementAtOrDefault(selectedIndex)?.ProgramScheduleListModels, MainList, "NoRecord.png", "No Records Found");

            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
            finally
            {
                // Also runs after the early return in the empty case, so the indicator never stays
                // visible.
                Indicator.IsVisible = false;
            }
        }

        private void HorizontalListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                if (e.SelectedItem is ScheduleLists selectedModel)
                {
                    // Stops before the highlight or the items change when the group's row is not a
                    // Layout<View>.
                    if (!(horizontalListView.GetView(selectedModel) is Layout<View> layout))
                        return;
                    GeneralMethods.ChangeState(LastSelectedView?.Children?.ToList(), "Normal");
                    LastSelectedView = layout;
                    GeneralMethods.ChangeState(LastSelectedView?.Children?.ToList(), "Selected");

                    if (Device.RuntimePlatform == "iOS")
                        MainList.ItemsSource = null;

                    MainList.ItemsSource = selectedModel.ProgramScheduleListModels;
                }
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
        }

        private async void MainList_Refreshing(object sender, EventArgs e)
        {
            try
            {
                // FindIndex gives -1 when the selection is not in the list, and the whole
                // expression is null without a model; both fall back to index 0. For example, with
                // the third group selected it gives 2, so the reload reselects that group.
                var prefIndex = ScheduleModel?.PSLists?.FindIndex(x => x.Equals(horizontalListView.SelectedItem));
                await LoadData(prefIndex < 0 ? 0 : prefIndex.GetValueOrDefault());
                // The refresh spinner is cleared only after the reload has completed.
                MainList.IsRefreshing = false;
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
        }

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                Indicator.IsVisible = true;
                await DownloadMySchedule();
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
            finally { Indicator.IsVisible = false; }
        }
        /// <summary>
        /// Runs inside Task.Run, so the blocking link lookup and the synchronous wait on the
        /// download stay off the calling thread; errors are caught inside, so the returned task
        /// completes normally.
        /// </summary>
        public static Task DownloadMySchedule() => Task.Run(() =>
        {
            try
            {
                string attachmentUrl = ApiCalls.GetMyScheduleDownloadLink(CommonData.EventId);
                if (string.IsNullOrEmpty(attachmentUrl))
                {
                    AlertMessages.ShowAlertFromTask("No schedule available for download.");
                    return;
                }
                // The file is always saved under the fixed name MySchedule.pdf.
                GeneralMethods.DownloadFileUsingNative(attachmentUrl, "MySchedule.pdf").GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
        });
    }
}
