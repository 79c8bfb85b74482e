/*
 * Shows one page of schedule items in a list and lets the user expand rows, pull to refresh and
 * bookmark items. The constructor binds the given items and builds the row toggle command. Refresh
 * reloads the page through the supplied delegate, and the favourite tap saves a bookmark while an
 * external indicator view is shown.
 */
using ConclaveApp.CustomRenderers;
using ConclaveApp.Helpers;
using ConclaveApp.ProgramSchedule.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ConclaveApp.ProgramSchedule.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProgramScheduleListView : ContentView
    {
        /// <summary>
        /// Refresh assigns new items to ItemsSource but never to this field, so after a refresh it
        /// still holds the items given at construction.
        /// </summary>
        internal readonly List<ProgramScheduleListModel> _scheduleListModels;
        private readonly Func<int,bool, List<ProgramScheduleListModel>> _getData;
        private readonly int CurrentIndex;
        private readonly View _indicator;

        public Command<Layout<View>> DescriptionLabelShowHideCommand { get; set; }
        public ListView MainListView { get => MainList; }

        public string ProgramDateTime { get; }

        internal ProgramScheduleListView(List<ProgramScheduleListModel> scheduleListModels,int PageIndex,Func<int,bool,List<ProgramScheduleListModel>> getData, View Indicator,string dateTime)
        {
            InitializeComponent();
            _scheduleListModels = scheduleListModels;
            MainList.ItemsSource = _scheduleListModels;
            DescriptionLabelShowHideCommand = new Command<Layout<View>>(async x =>
            {
                var descLabel = x.FindByName<Label>("DescriptionLabel");
                var contView = x.FindByName<ContentView>("contentView");
                // An empty description stays hidden whatever its state; otherwise it toggles. The
                // content view toggles either way.
                descLabel.IsVisible = string.IsNullOrEmpty(descLabel.Text) ? false :  !descLabel.IsVisible;
                contView.IsVisible = !contView.IsVisible;
                // Row heights are not recomputed by themselves, so the list is told to resize
                // after the toggle.
                MainList.InvokeForceUpdateReSizeEvent();
                await Task.CompletedTask;
            });
            CurrentIndex = PageIndex;
            _getData = getData;
            _indicator = Indicator;
            ProgramDateTime = dateTime;
        }


        private async void MainList_Refreshing(object sender, EventArgs e)
        {
            try
            {
                // Stopping the spinner first means the reload runs without it showing.
                MainList.IsRefreshing = false;
                MainList.ItemsSource = null;
                // The delegate gets this page's index and true, and runs on a worker thread.
                MainList.ItemsSource = await Task.Run(() => _getData.Invoke(CurrentIndex,true));
            }
            catch (Exception ex)
            {
                ex.TrackError();
            }
            finally
            {
                MainList.IsRefreshing = false;
            }
        }

        private async void FavouriteTapped(object sender, EventArgs e)
        {
            try
            {
                _indicator.IsVisible = true;
                var obj = sender as StorageImage;
                var context = obj.BindingContext as ProgramScheduleListModel;
                await ApiCalls.SaveBookMarkProgramSchedule(CommonUtilities.CommonData.EventId, context.Id);
                // The flag flips only after the save returns; if the call throws, it stays
                // unchanged.
                context.IsBookmarked = !context.IsBookmarked;

                return;
            }
            catch (Exception ex)
            {
                ex.TrackError();
            }
            finally
            {
                // This runs after the early return as well, so the indicator is hidden after
                // success or failure.
                _indicator.IsVisible = false;
            }
        }
    }
}
