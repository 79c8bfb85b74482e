using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ConclaveApp.Chat.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EditGroupName : ContentPage
	{
		readonly string GroupId;
		readonly Action<string> OnRenamed;

		public EditGroupName(string groupId, string groupName, Action<string> onRenamed)
		{
			InitializeComponent();
			GroupId = groupId;
			OnRenamed = onRenamed;
			EntgroupName.Text = groupName;
		}

        /// <summary>
        /// Wired to the Cancel label's tap in XAML; pops this page without a change.
        /// </summary>
        void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }

        /// <summary>
        /// Wired to the Ok label: sends the new subject, tells the caller and closes.
        /// </summary>
        async void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
            var name = EntgroupName.Text?.Trim();
            if (string.IsNullOrEmpty(name))
            {
                await DisplayAlert(null, "Please enter a group name.", "OK");
                return;
            }
            if (!await ApiCalls.UpdateGroupName(name, GroupId))
            {
                await DisplayAlert(null, "Unable to change the group name.", "OK");
                return;
            }
            OnRenamed?.Invoke(name);
            await Navigation.PopAsync();
        }
    }
}
