// Stand-in for Rg.Plugins.Popup (not served here): the INavigation extensions the app calls.
// The work happens at once on the calling thread (the app calls them on the main thread);
// animate is accepted and ignored.
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Extensions
{
    public static class PopupNavigationExtensions
    {
        public static Task PushPopupAsync(this INavigation navigation, PopupPage page, bool animate = true)
        {
            PopupNavigation.Push(navigation, page);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Throws InvalidOperationException when no popup was pushed on this navigation.
        /// </summary>
        public static Task PopPopupAsync(this INavigation navigation, bool animate = true)
        {
            PopupNavigation.Pop(navigation);
            return Task.CompletedTask;
        }

        public static Task PopAllPopupAsync(this INavigation navigation, bool animate = true)
        {
            PopupNavigation.PopAll(navigation);
            return Task.CompletedTask;
        }
    }
}
