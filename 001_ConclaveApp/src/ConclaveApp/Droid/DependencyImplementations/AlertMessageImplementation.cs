/*
 * Android side of IAlertMessage, registered with the Xamarin.Forms DependencyService: plain alerts
 * become long toasts, and the action variant shows a Forms dialog whose confirm button runs the
 * callback. Both methods queue their work on the main thread, so they may be called from
 * background tasks.
 */
using System;
using Android.Widget;
using ConclaveApp.Droid.DependencyImplementations;
using ConclaveApp.Interfaces;
using Xamarin.Forms;

[assembly: Dependency(typeof(AlertMessageImplementation))]
namespace ConclaveApp.Droid.DependencyImplementations
{
    public class AlertMessageImplementation : IAlertMessage
    {
        public void ShowAlert(string _message)
        {
            ShowToastMessage(_message);
        }

        /// <summary>
        /// Shows the message with an action button; the action runs only when that button is tapped.
        /// </summary>
        public void ShowAlertWithAction(string message, string actionText, Action action)
        {
            // The dialog is awaited inside the queued lambda, so ShowAlertWithAction returns
            // before the user answers.
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("", message, actionText, "Cancel"))
                    action();
            });
        }

        public static void ShowToastMessage(string message)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                Toast.MakeText(Android.App.Application.Context, message, ToastLength.Long).Show();
            });
        }
    }
}
