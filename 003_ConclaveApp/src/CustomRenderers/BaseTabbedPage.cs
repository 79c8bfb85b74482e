/*
 * Sets each tabbed page's selected-tab colour from the app resource MainColor and, on every page
 * but the landing page, adds a home toolbar button. The button's command sets IsBusy while it
 * swaps the main page for the landing page, hands any exception to AppCenterMethods.TrackError,
 * and clears IsBusy afterwards.
 */
using ConclaveApp.Helpers;
using ConclaveApp.Views;
using System;
using Xamarin.Forms;

namespace ConclaveApp.CustomRenderers
{
    public abstract class BaseTabbedPage : TabbedPage
    {
        protected BaseTabbedPage()
        {
            SelectedTabColor = (Color)Application.Current.Resources["MainColor"];

            // Exact type match: only LandingPage itself is exempt, not any subclass of it.
            if (GetType() != typeof(LandingPage))
            {
                ToolbarItems.Add(new ToolbarItem
                {
                    Icon = "Home1.png",
                    Order = ToolbarItemOrder.Primary,
                    Command = new Command(async () =>
                    {
                        try
                        {
                            IsBusy = true;
                            await DrawerPage.SetMainPageAsLandingPage();
                        }
                        catch (Exception ex)
                        {
                            AppCenterMethods.TrackError(ex);
                        }
                        finally
                        {
                            IsBusy = false;
                        }
                    })
                }
            );
            }
        }
    }
}
