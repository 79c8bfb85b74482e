using System;
using System.Collections.Generic;
using ConclaveApp.Delegates.Models;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;

namespace ElraLix.Delegates.Views
{
    /// <summary>
    /// Popup listing a delegate's B2B meeting check-in times.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DelegateMeetingList : PopupPage
    {
        public DelegateMeetingList(List<MeetingTimeModel> meetingTimes)
        {
            InitializeComponent();
            // A failed call gives null; that and an empty list show the no-record text.
            TimeList.ItemsSource = meetingTimes;
            TimeList.IsVisible = meetingTimes?.Count > 0;
            NoRecordLabel.IsVisible = !TimeList.IsVisible;
        }

        private async void CloseButton_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopPopupAsync();
        }
    }
}
