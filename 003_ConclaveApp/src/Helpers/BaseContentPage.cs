using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ConclaveApp.Helpers
{
    using ConclaveApp.Views;
    /// <summary>
    /// Adds a home button to every page except LandingPage, loads data on first appearance and
    /// signals every appear and disappear.
    /// </summary>
    public abstract class BaseContentPage : ContentPage
    {
        public static event EventHandler<bool> OnResumeChanged;
        internal bool IsFirstTime = true;

        protected abstract Task LoadDataAsync();

        public BaseContentPage()
        {
            // Exact type comparison, so subclasses of LandingPage still get the home button.
            if (!GetType().Equals(typeof(LandingPage)))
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
                            await DrawerPage.SetMainPageAsLandingPage(false);
                        }
                        catch (Exception ex) { ex.TrackError(); }
                        finally { IsBusy = false; }
                    })
                });
            }
        }

        internal void SetAppearing()
        {
            // Raised on every appearance, as the disappear signal is. The sender is the root page
            // of the navigation stack, not this page.
            OnResumeChanged?.Invoke(Navigation?.NavigationStack?.FirstOrDefault(), true);
            if (IsFirstTime == true)
            {
                // IsFirstTime clears only after a successful load. A faulted or cancelled load, or
                // a null task, repeats the load on the next appearance.
                LoadDataAsync()?.ContinueWith(_=> {
                    Device.BeginInvokeOnMainThread(()=> {
                        IsFirstTime = false;
                    });
                }, TaskContinuationOptions.OnlyOnRanToCompletion);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            SetAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            OnResumeChanged?.Invoke(Navigation?.NavigationStack?.FirstOrDefault(), false);
        }

        protected override bool OnBackButtonPressed()
        {
            // On the root page, back goes to the landing page. Returning true consumes the press
            // instead of leaving the app.
            if (Navigation.NavigationStack.Count < 2)
            {
                DrawerPage.SetMainPageAsLandingPage(false);
                return true;
            }
            return base.OnBackButtonPressed();
        }
    }
}
