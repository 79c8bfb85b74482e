using ConclaveApp.BusinessLogic;
using ConclaveApp.CommonUtilities;
using ConclaveApp.Helpers;
using ConclaveApp.Models;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ConclaveApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutUs : BaseContentPage
    {
        /// <summary>
        /// Kept so OnAppearing can reassign it when the page reappears; null until the first
        /// successful load.
        /// </summary>
        HtmlWebViewSource html;
        public AboutUs()
        {
            InitializeComponent();
        }
        protected override void OnAppearing()
        {
            Description.Source = html;
            base.OnAppearing();
        }
        protected override async Task LoadDataAsync()
        {
            try
            {
                Indicator.IsVisible = true;
                EventDetail ev = await ApiCalls.GetEventDetails(CommonData.EventId);
                if (ev != null)
                {
                    MainGrid.BindingContext = ev;
                    Title.Title = ev.PageTitle;
                    html = new HtmlWebViewSource
                    {
                        Html = Device.RuntimePlatform == "iOS" ? ev.DescForiOS : ev.Description,
                    };
                    Description.Source = html;
                }
            }
            catch(Exception ex)
            {
                ex.TrackError();
            }
            finally
            {
                // Keeps the indicator up at least one second after loading ends, even after a
                // failure.
                await Task.Delay(1000);
                Indicator.IsVisible = false;
            }
        }
    }
}
