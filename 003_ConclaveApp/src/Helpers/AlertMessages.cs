/*
 * Static helpers that show alerts and an action sheet on the application's main page. The FromTask
 * variants queue the alert onto the main thread so background work can call them. The plain
 * variants call DisplayAlert directly and do not wait for it to close.
 */
namespace ConclaveApp.Helpers
{
    using System;
    using System.Threading.Tasks;
    using Xamarin.Forms;
    public static class AlertMessages
    {
        public static void ShowAlert(string message)
        {
            Application.Current.MainPage.DisplayAlert("", message, "OK");
        }
        public static void ShowAlert(string title ="", string message = "")
        {
            Application.Current.MainPage.DisplayAlert(title, message, "OK");
        }
        public static void ShowAlertFromTask(string message)
        {
            Device.BeginInvokeOnMainThread(()=>ShowAlert(message));
        }

        /// <summary>
        /// The alert has two buttons. OnOkAction runs only when the user taps the OkMsg button,
        /// since the alert's result is true just for that choice.
        /// </summary>
        public static void ShowAlertWithOptionFromTask(string title="", string message = "", string OkMsg="", string CancelMsg="", Action OnOkAction = null)
        {
            Device.BeginInvokeOnMainThread(() => {
               var task= Application.Current.MainPage.DisplayAlert(title, message, OkMsg, CancelMsg);
                if (OnOkAction != null)
                    task.ContinueWith(t => {
                        if (t.Result)
                           OnOkAction.Invoke();
                    });
            });
        }

        public static Task<string> ShowNativeAlertWithOption(string title = "", params string[] buttons)
        {
            // Completes with the text of the tapped button, and a Cancel button is always offered.
            return Application.Current.MainPage.DisplayActionSheet(title: title, cancel: "Cancel", destruction: "", buttons: buttons);
        }

    }
}
