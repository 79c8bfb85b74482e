/*
 * Keeps a view visible above the on-screen keyboard for one page. On iOS it listens to a platform
 * keyboard service while the page is shown and shifts the view up by the keyboard height. On
 * Android it sets the window to resize mode while the page is shown and back to pan mode when the
 * page leaves.
 */
using ConclaveApp.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace ConclaveApp.Helpers
{
    class KeyBoardHelper
    {
        readonly Page _Page;
        readonly View _View;
        readonly IKeyboardNotifications keyboardNotifications;
        public static void SetKeyBoardHelper(Page page, View view)
        {
            // No reference is kept; the page's Appearing and Disappearing subscriptions hold the
            // instance alive.
            new KeyBoardHelper(page, view);

        }
        private KeyBoardHelper(Page page, View view)
        {
            this._Page = page;
            this._View = view;
            this._Page.Appearing += Page_Appearing;
            this._Page.Disappearing += Page_Disappearing;

            // Only iOS gets the service, so every use of it sits behind the same platform check.
            if (Device.RuntimePlatform == Device.iOS)
                keyboardNotifications = DependencyService.Get<IKeyboardNotifications>();
        }

        private void Page_Disappearing(object sender, System.EventArgs e)
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                keyboardNotifications.KeyboardShowing -= KeyboardNotifications_KeyboardShowing;
                keyboardNotifications.StopListening();
                // Resets the shift so the view is not left offset when the page comes back.
                _View.TranslationY = 0;
            }

            Xamarin.Forms.Application.Current.On<Android>().UseWindowSoftInputModeAdjust(WindowSoftInputModeAdjust.Pan);

        }

        private void Page_Appearing(object sender, System.EventArgs e)
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                keyboardNotifications.StartListening();
                keyboardNotifications.KeyboardShowing += KeyboardNotifications_KeyboardShowing;
            }

            Xamarin.Forms.Application.Current.On<Android>().UseWindowSoftInputModeAdjust(WindowSoftInputModeAdjust.Resize);
        }

        private void KeyboardNotifications_KeyboardShowing(object sender, System.EventArgs e)
        {
            var keyboardArgs = (e as KeyboardHeightEventArgs);
            Device.BeginInvokeOnMainThread(() =>
            {
                // Negative so the view moves up by the full keyboard height; for example, a
                // 300-unit keyboard sets TranslationY to -300.
                _View.TranslationY = -keyboardArgs.Height;
            });
        }
    }
}
