// Stand-in for Rg.Plugins.Popup (not served here): the popups on screen. Each popup stays with
// the navigation it was pushed on; the list keeps push order, so its last entry is on top.
// The Android stand-in hands it the back press, the host reads PopupStack and Changed.
using System;
using System.Collections.Generic;
using System.Linq;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        private class Entry
        {
            public INavigation Navigation;
            public PopupPage Page;
        }

        private static readonly List<Entry> Entries = new List<Entry>();

        /// <summary>
        /// Popups on screen, bottom first; the last one is on top.
        /// </summary>
        public static IReadOnlyList<PopupPage> PopupStack
        {
            get { return Entries.Select(e => e.Page).ToList(); }
        }

        /// <summary>
        /// Raised after a popup was pushed or popped.
        /// </summary>
        public static event EventHandler Changed;

        /// <summary>
        /// The back press goes to the top popup. Returns false when no popup is open (the caller
        /// then runs its own back action). When the popup's OnBackButtonPressed returns false the
        /// popup is popped.
        /// </summary>
        public static bool SendBackPressed()
        {
            if (Entries.Count == 0)
            {
                return false;
            }

            var top = Entries[Entries.Count - 1].Page;
            if (!top.SendBackButtonPressed())
            {
                Remove(top);
            }
            return true;
        }

        internal static void Push(INavigation navigation, PopupPage page)
        {
            if (page == null)
            {
                throw new ArgumentNullException(nameof(page));
            }

            Entries.Add(new Entry { Navigation = navigation, Page = page });
            // The parent lets the page find the application (resources, PageAppearing).
            if (page.Parent == null && Application.Current != null)
            {
                page.Parent = Application.Current;
            }
            ((IPageController)page).SendAppearing();
            Changed?.Invoke(null, EventArgs.Empty);
        }

        /// <summary>
        /// Pops the top popup of this navigation. A popup's own Navigation pops that popup.
        /// </summary>
        internal static void Pop(INavigation navigation)
        {
            var entry = Entries.LastOrDefault(e => e.Navigation == navigation || e.Page.Navigation == navigation);
            if (entry == null)
            {
                throw new InvalidOperationException("No popup was pushed on this navigation.");
            }
            Remove(entry.Page);
        }

        internal static void PopAll(INavigation navigation)
        {
            foreach (var entry in Entries.Where(e => e.Navigation == navigation).Reverse().ToList())
            {
                Remove(entry.Page);
            }
        }

        internal static void Remove(PopupPage page)
        {
            var entry = Entries.LastOrDefault(e => e.Page == page);
            if (entry == null)
            {
                return;
            }

            // Off the stack first: Disappearing handlers may push or pop popups themselves.
            Entries.Remove(entry);
            ((IPageController)page).SendDisappearing();
            if (page.Parent == Application.Current)
            {
                page.Parent = null;
            }
            Changed?.Invoke(null, EventArgs.Empty);
        }
    }
}
