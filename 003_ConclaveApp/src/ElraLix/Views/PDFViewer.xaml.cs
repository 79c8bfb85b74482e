/*
 * Shows an attachment inside a page that has no navigation bar, giving the path passed to the
 * constructor to the viewer as its source whenever the page appears. A toolbar Home item returns
 * to the landing page through DrawerPage and clears IsBusy whether or not that succeeds. A loading
 * indicator tracks the viewer's navigation events, and an empty path shows a generic alert
 * instead.
 */
using ConclaveApp.Helpers;
using ConclaveApp.Views;
using System;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElraLix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PDFViewer : ContentPage
    {
        /// <summary>
        /// Empty or whitespace means nothing is loaded and the alert is shown.
        /// </summary>
        private string Path = string.Empty;
        private string ID = string.Empty;
        public PDFViewer(string Path, string pathId)
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            this.Path = Path;
            this.ID = pathId;
            Title = "Attachment";
            ToolbarItems.Add(new ToolbarItem
            {
                Text = "Home",
                Order = ToolbarItemOrder.Primary,
                Icon = "Home1.png",

                Command = new Command(async () =>
                {
                    try
                    {
                        IsBusy = true;
                        await DrawerPage.SetMainPageAsLandingPage(false);
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        IsBusy = false;
                    }
                }),

            });
        }
        protected override void OnAppearing()
        {
            try
            {
                // The finally block hides this indicator right after the source is set. From then
                // on the navigation handlers below show and hide it during the actual load.
                Indicator.IsVisible = true;
                base.OnAppearing();
                // OnAppearing runs each time the page is shown, so the source is set again when
                // the user returns to this page.
                if (!string.IsNullOrWhiteSpace(Path))
                {
                    viewer.Source = Path;
                }
                else
                {
                    AlertMessages.ShowAlert(ConclaveApp.CommonUtilities.CommonData.commonData.CustomError);
                }
            }
            catch (Exception ex)
            { AppCenterMethods.TrackError(ex); }
            finally { Indicator.IsVisible = false; }
        }

        /// <summary>
        /// This handler and Viewer_Navigated work as a pair, keeping IsBusy and the indicator on
        /// for as long as the viewer is loading.
        /// </summary>
        private void Viewer_Navigating(object sender, WebNavigatingEventArgs e)
        {
            IsBusy = true;
            Indicator.IsVisible = true;

        }

        private void Viewer_Navigated(object sender, WebNavigatedEventArgs e)
        {
            IsBusy = false;
            Indicator.IsVisible = false;
        }

    }

}
