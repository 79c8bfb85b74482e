/*
 * Shows a modal popup with a message and one bold, tappable label for each button string. Tapping
 * a label passes that label's original string to the callback and then closes the popup. The back
 * button and background taps leave the popup open, so closing it always goes through a label tap.
 */
using ConclaveApp.Helpers;
using Rg.Plugins.Popup.Extensions;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ConclaveApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DisplayAlertPopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        public DisplayAlertPopup(Action<string> OnActionComplete, string Message,params string[] Buttons)
        {
            InitializeComponent();
            MessageLabel.Text = Message;
            foreach(var item in Buttons)
            {
                var tapGestureRecognizer = new TapGestureRecognizer();
                // Each handler captures its own item, because a foreach variable is scoped to one
                // iteration.
                tapGestureRecognizer.Tapped += async (s, e) =>
                {
                    try
                    {
                        // The callback runs before the popup closes, so if it throws, the popup
                        // stays open and the error is tracked.
                        OnActionComplete?.Invoke(item);
                        await Navigation.PopPopupAsync();
                    }
                    catch (Exception err)
                    {
                        err.TrackError();
                    }
                };

                // Only the displayed text is upper-cased; the callback still receives the string
                // as passed, e.g. "Ok" shows as "OK".
                var label = new Label() { Text = item.ToUpper(), FontAttributes = FontAttributes.Bold, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)), TextColor= (Color)Application.Current.Resources["MainColor"] };
                label.GestureRecognizers.Add(tapGestureRecognizer);
                ButtonStack.Children.Add(label);
            }
        }

        protected override bool OnBackButtonPressed()
        {
            return true;
        }

        protected override bool OnBackgroundClicked()
        {
            return false;
        }
    }

}
