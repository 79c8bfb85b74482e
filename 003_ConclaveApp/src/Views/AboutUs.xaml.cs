/*
 * Loads the event's details and shows them on an about page. The event model becomes the main
 * grid's binding context and its page title becomes the title. Its HTML description, picked per
 * platform, is wrapped in a web view source that is cached in a field. OnAppearing puts that
 * cached source back into the web view.
 */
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
        /// Holds the source built by the last load that returned an event; it is null until then,
        /// so OnAppearing sets a null source before that.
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
                EventDetail eventDetail = await ApiCalls.GetEventDetails(CommonData.EventId);
                if (eventDetail != null)
                {
                    MainGrid.BindingContext = eventDetail;
                    Title.Title = eventDetail.PageTitle;
                    // iOS gets DescForiOS; every other platform gets Description.
                    html = new HtmlWebViewSource
                    {
                        Html = Device.RuntimePlatform == Device.iOS ? eventDetail.DescForiOS : eventDetail.Description,
                    };
                    Description.Source = html;
                }
            }
            catch(Exception ex)
            {
                // Failures are only tracked, not rethrown, so the page keeps whatever it showed
                // before.
                ex.TrackError();
            }
            finally
            {
                // The indicator stays visible at least one second after the call ends, whether it
                // succeeded or failed.
                await Task.Delay(1000);
                Indicator.IsVisible = false;
            }
        }
    }
}
