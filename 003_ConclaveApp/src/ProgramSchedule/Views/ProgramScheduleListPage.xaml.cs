/*
 * Shows one event's program schedule one day at a time, with a horizontal list of days choosing
 * which day's session list fills listViewContent. LoadData fetches the schedule for
 * CommonData.EventId under the current favourites filter, builds one ProgramScheduleListView per
 * day and shows the requested day. Each day view gets GetData as a callback to reread its day,
 * reusing the cached model unless forced. ScheduleModel, SelectedIndex and IsBookMarkChecked are
 * shared by the handlers, so toggling the star reloads with the new filter but keeps the chosen
 * day. Tapping the attachment downloads whatever AttachmentUrl the last load set.
 */
using ConclaveApp.CommonUtilities;
using ConclaveApp.Helpers;
using ConclaveApp.ProgramSchedule.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace ConclaveApp.ProgramSchedule.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProgramScheduleListPage : BaseContentPage
    {
        /// <summary>
        /// Last fetched schedule, replaced by every LoadData and by GetData when a refresh is
        /// forced.
        /// </summary>
        private ProgramScheduleModel ScheduleModel;

        public string AttachmentUrl { get; private set; }

        /// <summary>
        /// Stays -1 until a day is picked, and is set back to -1 when a picked day has no matching
        /// view; LoadData reads -1 as the first day.
        /// </summary>
        private int SelectedIndex = -1;
        /// <summary>
        /// Kept in the same order as ScheduleModel.PSLists, so an index into one is an index into
        /// the other.
        /// </summary>
        private readonly List<ProgramScheduleListView> ProgramScheduleListViews;
        bool IsBookMarkChecked = false;
        /// <summary>
        /// Day cell currently drawn as "Selected", kept so its children can be put back to "Normal"
        /// when another day is picked.
        /// </summary>
        private Layout<View> LastSelectedView;


        public ProgramScheduleListPage()
        {
            InitializeComponent();

            ProgramScheduleListViews = new List<ProgramScheduleListView>();

        }

        protected override Task LoadDataAsync()
        {
            return LoadData();
        }

        private List<ProgramScheduleListModel> GetData(int selectedIndex, bool ForceRefresh)
        {
            // Fetches when nothing is cached or the caller forces it, blocking the calling thread
            // until the reply arrives.
            if (ScheduleModel == null | ForceRefresh)
            {
                ScheduleModel = ApiCalls.GetModelData(CommonData.EventId, IsBookMarkChecked).GetAwaiter().GetResult();
            }
            // Guards the index against the day count, so with 3 days an index of 3 returns null
            // rather than throwing.
            if (ScheduleModel?.PSLists != null && ScheduleModel.PSLists.Count > selectedIndex)
            {
                return ScheduleModel?.PSLists[selectedIndex].ProgramScheduleListModels;
            }
            else
            {
                return null;
            }
        }

        private async Task LoadData(int selectedIndex = 0)
        {
            try
            {
                if (selectedIndex == -1)
                {
                    selectedIndex = 0;
                }
                Indicator.IsVisible = true;
                ScheduleModel = await ApiCalls.GetModelData(CommonData.EventId, IsBookMarkChecked);
                if (ScheduleModel?.PSLists == null || ScheduleModel.PSLists.Count < 1)
                {
                    horizontalListView.IsVisible = false;
                    checkBoxStack.IsVisible = false;
                    listViewContent.Content = GeneralMethods.GetNoRecordView("NoRecord.png", "No Records Found");
                }
                else
                {
                    checkBoxStack.IsVisible = true;
                    horizontalListView.IsVisible = true;
                    // A reply with fewer days than before starts again on the first day.
                    if (selectedIndex >= ScheduleModel.PSLists.Count)
                        selectedIndex = 0;
                    // The list is cleared before rebuilding so each view's position again matches
                    // its day in PSLists.
                    await Task.Run(() =>
                    {
                        ProgramScheduleListViews?.Clear();
                        for (int i = 0; i < ScheduleModel.PSLists.Count; i++)
                        {
                            ProgramScheduleListViews.Add(new ProgramScheduleListView(ScheduleModel.PSLists[i].ProgramScheduleListModels, i, GetData, Indicator,
                                ScheduleModel.PSLists[i].PrgromDateLongtString));
                        }
                    });
                    horizontalListView.ItemsSource = ScheduleModel.PSLists;
                    horizontalListView.SelectedItem = ScheduleModel.PSLists.ElementAtOrDefault(selectedIndex);
                    listViewContent.Content = ProgramScheduleListViews[selectedIndex];
                    AttachmentUrl = ScheduleModel.AttachmentUrl;
                    // The setter is private and raises nothing, so bindings to AttachmentUrl are
                    // told here.
                    OnPropertyChanged("AttachmentUrl");
                    string Message = IsBookMarkChecked ? "No favourite session found." : "No session found";
                    GeneralMethods.ApplyNoRecord(ScheduleModel?.PSLists?.ElementAtOrDefault(selectedIndex)?.ProgramScheduleListModels, ProgramScheduleListViews[selectedIndex].MainListView, "NoRecord.png", Message);
                }
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
            finally
            {
                // Runs after a failed fetch too, so the indicator never stays on.
                Indicator.IsVisible = false;
            }
        }

        private void HorizontalListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                if (!(e.SelectedItem is ProgramScheduleLists programScheduleLists))
                {
                    return;
                }

                // Anything that is not a layout is ignored, since only a layout's children can
                // change state.
                var selectedView = horizontalListView.GetView(programScheduleLists) as Layout<View>;

                if (selectedView == null)
                {
                    return;
                }

                // The old cell goes back to "Normal" before the new one becomes "Selected"; on the
                // first pick there is no old cell and null is passed.
                GeneralMethods.ChangeState(LastSelectedView?.Children?.ToList(), "Normal");

                LastSelectedView = selectedView;

                GeneralMethods.ChangeState(LastSelectedView?.Children?.ToList(), "Selected");

                // Finds the view built from this day's list; no match clears the content area.
                int index = ProgramScheduleListViews.FindIndex(x => x._scheduleListModels.Equals(programScheduleLists.ProgramScheduleListModels));
                if (index < 0)
                {
                    listViewContent.Content = null;
                }
                else
                {
                    listViewContent.Content = ProgramScheduleListViews[index];
                    string Message = IsBookMarkChecked ? "No favourite session found." : "No session found";
                    GeneralMethods.ApplyNoRecord(ScheduleModel?.PSLists?.ElementAtOrDefault(index)?.ProgramScheduleListModels, ProgramScheduleListViews[index].MainListView, "NoRecord.png", Message);
                }

                SelectedIndex = index;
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
                await GeneralMethods.DownloadFileUsingNative(AttachmentUrl, Path.GetFileName(AttachmentUrl));
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
        }

        /// <summary>
        /// Returns true to let navigation go ahead when the event has no final schedule link;
        /// otherwise it starts the download without awaiting it and returns false.
        /// </summary>
        public static bool IsPageNavigationConditionMet()
        {
            string url = ApiCalls.GetFinalScheduleLink(CommonData.EventId);
            if (string.IsNullOrEmpty(url))
            {
                return true;
            }
            else
            {
                GeneralMethods.DownloadFileUsingNative(url, Path.GetFileName(url));
                return false;
            }
        }

        /// <summary>
        /// Icon name for binding; only refreshed because OnStarClicked raises its change.
        /// </summary>
        public string IsBookmarkIcon
        {
            get
            {
                if (IsBookMarkChecked)
                {
                    return "fav.png";
                }
                else
                {
                    return "unfav.png";
                }
            }
        }

        private async void OnStarClicked(object sender, EventArgs e)
        {
            try
            {
                // Flipping the filter before the reload makes LoadData request favourites or all
                // sessions, and passing SelectedIndex keeps the same day in view.
                IsBookMarkChecked = !IsBookMarkChecked;
                if (IsBookMarkChecked)
                {
                    checkBoxStackLabel.Text = "Showing favourite sessions\n(Tap again for all sessions)";
                }
                else
                {
                    checkBoxStackLabel.Text = "Tap here for favourite sessions";
                }
                OnPropertyChanged("IsBookmarkIcon");
                await LoadData(SelectedIndex).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
        }
    }
}
