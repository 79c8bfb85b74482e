/*
 * A page that, as soon as it is constructed, shows Indicator and requests project opportunity tab
 * data for CommonData.EventId. A non-null result is passed to the supplied callback on the main
 * thread. Exceptions raised while building or awaiting the request are sent to TrackError.
 */
using System;
using ConclaveApp.BusinessLogic;
using ConclaveApp.CommonUtilities;
using ConclaveApp.Helpers;
using ConclaveApp.ProjectsOpportunities.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ConclaveApp.ProjectsOpportunities.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TabbedLoadingPennal : ContentPage
    {
        Action<ProjectOpportunitie> _onLoaded;
        public TabbedLoadingPennal(Action<ProjectOpportunitie> onLoaded)
        {
            InitializeComponent();
            // The callback is stored before LoadTabDetails starts, because that method may reach
            // the invocation once its request completes.
            _onLoaded = onLoaded;
            // LoadTabDetails is async void, so the constructor returns before the data arrives.
            LoadTabDetails();
        }

        async void LoadTabDetails()
        {
            try
            {
                Indicator.IsVisible = true;
                var projectinput = new ProjectOpportunityDetailsINPut()
                {
                    EventId = ConclaveApp.CommonUtilities.CommonData.EventId,
                    CallFor = "app",
                    PageIndex = 1,
                    PageSize = 2,
                    CallForDataType = "tab",
                };
                var projectData = await ApiCalls.GetProjectOpportunitieData(projectinput); 
                // When the request yields null, the callback is never invoked.
                if (projectData != null)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        _onLoaded(projectData);
                    });
                }
            }
            catch (Exception ex)
            {
                // The callback runs later inside BeginInvokeOnMainThread, so exceptions it throws
                // are not caught by this handler.
                ex.TrackError();
            }
        }
    }
}
