using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ConclaveApp.Chat.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EditGroupName : ContentPage
	{
		public EditGroupName()
		{
			InitializeComponent();
		}

        /// <summary>
        /// Wired to the Cancel label's tap in XAML; pops this page, leaving the typed subject
        /// unread.
        /// </summary>
        void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }

        void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
           
        }
    }
}
