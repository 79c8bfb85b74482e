/*
 * Builds and swaps the app's root drawer (a master/detail page whose master is a menu list) and
 * maps each menu entry to the page type it opens. Menu taps and static helpers turn a menu item
 * into a NavigationPage through GetPage, which sends users who are not logged in to a LogIn page.
 * The page is then set as the drawer's Detail, or a new drawer is built and made
 * Application.Current.MainPage. Static state (the last drawer built, a page cache and the cached
 * section list) is shared by all these helpers and cleared when LoginDetailChanged reports a null
 * user. Pages are built inside Task.Run, while every MainPage or Detail assignment is marshalled
 * back to the main thread.
 */
using ConclaveApp.Helpers;
using ConclaveApp.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;


using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ElraLix.Views;
using ConclaveApp.BusinessLogic;
using ConclaveApp.CommonUtilities;
using ConclaveApp.Chat.Views;
using ConclaveApp.Delegates.Views;
using ConclaveApp.LiveCast.Views;
using ConclaveApp.B2B.Views;
using ConclaveApp.LiveWall;
using ConclaveApp.ProgramSchedule.Views;
using Rg.Plugins.Popup.Extensions;
using ConclaveApp.Chat;
using ElraLix.DelegateAttendance;

namespace ConclaveApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DrawerPage : MasterDetailPage
    {
        /// <summary>
        /// Cache of detail pages by menu type; GetPage reuses an entry when present, and
        /// forceRefresh or a forced drawer rebuild removes it.
        /// </summary>
        static readonly Dictionary<MenuItemType, NavigationPage> MenuPages = new Dictionary<MenuItemType, NavigationPage>();

        /// <summary>
        /// Each page type is created through Activator.CreateInstance, so it needs a public
        /// parameterless constructor; three menu types share CommingSoonPage.
        /// </summary>
        public static readonly IDictionary<MenuItemType, Type> MenuPagesMapping
            = new Dictionary<MenuItemType, Type>
            {
                { MenuItemType.Home,typeof(LandingPage) },
                { MenuItemType.TheConclave,typeof(AboutUs) },
                { MenuItemType.Programme,typeof(ProgramScheduleListPage) },
                { MenuItemType.Venue,typeof(VenuePage) },
                { MenuItemType.Contactus,typeof(ContactUs) },
                { MenuItemType.PhotoGallery,typeof(PhotoGallery) },
                { MenuItemType.Sponsers,typeof(Sponsorship) },
                { MenuItemType.ProjectOpportunities,typeof(ProjectOpportunitiesTab) },
                { MenuItemType.Delegates,typeof(DelegateTabbedPage) },
                { MenuItemType.LogIn,typeof(LogIn) },
                { MenuItemType.Chat,typeof(ConversationMaster) },
                { MenuItemType.LiveCast,typeof(LiveCastPage) },
                { MenuItemType.B2B,typeof(DashBoard) },
                { MenuItemType.Publication, typeof(CommingSoonPage)},
                { MenuItemType.KnowledgeBank, typeof(CommingSoonPage) },
                { MenuItemType.Partners, typeof(CommingSoonPage)},
                { MenuItemType.SocialFeed, typeof(Wall)},
                { MenuItemType.Notifications, typeof(NotificationPage) },
                {MenuItemType.Attendance,typeof(AttendancePage) },
                {MenuItemType.MeetingAttendance,typeof(MeetingAttendance) }
            };

        /// <summary>
        /// Page type back to menu types; a shared type such as CommingSoonPage has more than one
        /// key in its group.
        /// </summary>
        public static readonly System.Linq.ILookup<System.Type,MenuItemType> InvertedMenuPagesMapping;
            

        readonly DrawerPageMaster MasterPage;

        /// <summary>
        /// The drawer built most recently by GetDrawerPage; the InitDrawerPageAsync overloads read
        /// it after building one.
        /// </summary>
        static DrawerPage drawerPage;

        /// <summary>
        /// Both section caches are reset to null on logout, so the next login fetches sections
        /// again.
        /// </summary>
        static IDictionary<MenuItemType, SectionDetail> SectionDetailsDictionary = null;
        static List<SectionDetail> SectionDetails;

        static DrawerPage()
        {
            // A null user detail means logout: the cached pages and sections belong to the
            // previous user and are dropped.
            LoginHelper.LoginDetailChanged += (userdetails) =>
            {
                if (userdetails == null)
                {
                    MenuPages?.Clear();
                    SectionDetails = null;
                    SectionDetailsDictionary = null;
                }
            };

            // Built here, after the mapping initializer has run, since static fields are
            // initialized before the static constructor body.
            InvertedMenuPagesMapping = MenuPagesMapping.ToLookup(x => x.Value, x => x.Key);
        }

        /// <summary>
        /// Returns the current drawer, creating one when none exists or when ForcedReplace is set;
        /// any exception is tracked and the existing (possibly null) drawer is returned.
        /// </summary>
        static MasterDetailPage GetDrawerPage(Type PushedPageType,Func<NavigationPage> detailPageFunc,bool ForcedReplace = false)
        {
            try
            {
                if (drawerPage == null || ForcedReplace)
                {
                    if (ForcedReplace)
                    {
                        // A forced rebuild drops the cached Home page so the new drawer does not
                        // reuse one tied to the old drawer.
                        if (MenuPages.ContainsKey(MenuItemType.Home))
                            MenuPages.Remove(MenuItemType.Home);
                    }
                    // With no factory, or one that returns null, the drawer opens on Home, which
                    // GetPage turns into a LogIn page when nobody is logged in.
                    var detailNavigationPage = detailPageFunc?.Invoke() ?? GetPage(new HomeMenuItem { Id = MenuItemType.Home });
                    drawerPage = new DrawerPage(detailNavigationPage);
                }
                else if (drawerPage?.Detail?.Equals(PushedPageType) == false)
                {
                    if (drawerPage == null)
                        throw new Exception("Drawer page is still null");
                    var page = detailPageFunc?.Invoke();
                    if (page == null)
                        throw new Exception("Page get by detailPageFunc is null");
                    // The caller may be on a pool thread (InitDrawerPageAsync calls this inside
                    // Task.Run), so Detail is set on the main thread.
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                  {
                      drawerPage.Detail = page;
                  });

                }
            }
            catch (Exception ex)
            {
                Helpers.AppCenterMethods.TrackError(ex);
            }
            return drawerPage;
        }

        /// <summary>
        /// The caller supplies the initial detail page; the master menu is created here and its
        /// selection drives navigation.
        /// </summary>
        public DrawerPage(Page detailPage)
        {
            InitializeComponent();

            try
            {
                Master = MasterPage = new DrawerPageMaster();
                Detail = detailPage;

                MasterPage.ListView.ItemSelected += ListView_ItemSelected;
            }
            catch (Exception ex)
            {
                Helpers.AppCenterMethods.TrackError(ex);
            }
        }

        /// <summary>
        /// Handles taps on the drawer menu; the handler is async void, so failures inside
        /// NavigateFromMenuAsync are not returned to the ListView.
        /// </summary>
        async void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection below raises this event again with null, which this check
            // ignores.
            if(!(e.SelectedItem is HomeMenuItem item))
                return;

            // Deselecting lets the same entry be tapped again later.
            MasterPage.ListView.SelectedItem = null;

            await NavigateFromMenuAsync(item);
            IsPresented = false;
        }

        /// <summary>
        /// A menu type missing from MenuPagesMapping makes the indexer throw KeyNotFoundException
        /// here.
        /// </summary>
        async Task NavigateFromMenuAsync(HomeMenuItem menuItem)
        {
            // Tapping the entry for the page already on top does nothing.
            if (GetCurrentPage()?.GetType().Equals(MenuPagesMapping[menuItem.Id]) == true)
                return;

            var page = await GetPageAsync(menuItem);
            // A null page (for example a blocked Programme) leaves the current detail in place.
            if (page != null && !Detail.Equals(page))
            {
                Detail = page;
                // On Android the method waits 100 ms after swapping Detail, before the caller sets
                // IsPresented to false.
                if (Device.RuntimePlatform == Device.Android)
                    await Task.Delay(100);
            }
        }

        

        /// <summary>
        /// Returns null when the Programme check fails or any step throws; callers treat null as
        /// "stay where you are".
        /// </summary>
        public static NavigationPage GetPage(HomeMenuItem menuItem,Action AfterLogin = null,bool forceRefresh = false)
        {
            NavigationPage page = null;
            try
            {
                // Any menu entry opens LogIn when no user is logged in; after login the default
                // action rebuilds the drawer on the landing page.
                if (menuItem.Id == MenuItemType.LogIn || !LoginHelper.IsUserLoggedIn)
                {
                    var afterLogin = AfterLogin ?? new Action(() => SetMainPageAsLandingPage(true));
                    page = new NavigationPage(new LogIn(afterLogin));
                }
                else
                {
                    if (menuItem.Id == MenuItemType.Programme)
                    {
                        // ProgramScheduleListPage decides whether its page may open at all.
                        if (!ProgramScheduleListPage.IsPageNavigationConditionMet())
                        {
                            return null;
                        }
                    }
                    if (forceRefresh && MenuPages.ContainsKey(menuItem.Id))
                    {
                        MenuPages.Remove(menuItem.Id);
                    }
                    if (MenuPages.ContainsKey(menuItem.Id))
                    {
                        page = MenuPages[menuItem.Id];
                    }
                    else
                    {
                        // A new page gets the menu item's Title; a cached page keeps the title it
                        // already has.
                        Page newPage = (Page)Activator.CreateInstance(MenuPagesMapping[menuItem.Id]);
                        newPage.Title = menuItem.Title;
                        page = new NavigationPage(newPage);
                    }
                }
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
            
            return page;
        }

        /// <summary>
        /// Runs GetPage on a pool thread, so page constructors run off the UI thread.
        /// </summary>
        public static Task<NavigationPage> GetPageAsync(HomeMenuItem menuItem,Action AfterLogin = null, bool ForceRefresh = false)
        {
            return Task.Run(() => GetPage(menuItem,AfterLogin, ForceRefresh));
        }

        /// <summary>
        /// Returns true once the swap is queued, before it has happened on the main thread.
        /// </summary>
        public static bool SetDetailPage(Page page)
        {
            if (!(Application.Current.MainPage is MasterDetailPage mainPage) || page==null)
                return false;

            Device.BeginInvokeOnMainThread(() =>
            {
                mainPage.IsPresented = false;
                mainPage.Detail = page;
            });
            return true;
        }

        /// <summary>
        /// When a drawer is already the main page only its detail is replaced, and PushedPageType
        /// and ForceReplace are not used on that path.
        /// </summary>
        public static Task SetDetailOrMainPage(Type PushedPageType, Func<NavigationPage> GetPageFunc, bool ForceReplace = false)
        {
            if (Application.Current.MainPage is MasterDetailPage)
            {
                return SetDetailPageAsync(Task.Run(() => GetPageFunc()));
            }
            return InitDrawerPageAsync(GetSectionDetails, PushedPageType, GetPageFunc, ForceReplace);
        }

        public static async Task<bool> SetDetailPageAsync(Task<NavigationPage> GetPageTask)
        {
            return SetDetailPage(await GetPageTask);
        }

        /// <summary>
        /// Rebuilds the drawer for a menu item and makes it the main page; an empty or null section
        /// list throws out of Task.Run and reaches the caller's await uncaught.
        /// </summary>
        public static async Task InitDrawerPageAsync(Func<IEnumerable<SectionDetail>> GetSectionDetails, HomeMenuItem menuItem,bool IsForceReplaced = false)
        {
            var pushedPageType = MenuPagesMapping[menuItem.Id];
            if (GetCurrentPage()?.GetType().Equals(pushedPageType)==true)
            {
                return;
            }
            var result = await Task.Run(() =>
            {
                var sections = GetSectionDetails?.Invoke();
                if (sections == null || !sections.Any())
                    throw new Exception("SectionDetails is null or contains no elements");
                // A forced rebuild: the cached Home page is discarded and the new drawer opens on
                // this item's page.
                return GetDrawerPage(pushedPageType, ()=> GetPage(menuItem), true);
            }).ConfigureAwait(false);

            // ConfigureAwait(false) means this continuation may run on a pool thread, hence the
            // main-thread dispatch for the UI changes.
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    drawerPage.IsPresented = false;
                    Application.Current.MainPage = result;
                }
                catch (Exception exc)
                {
                    AppCenterMethods.TrackError(exc);
                }
            });
        }

        /// <summary>
        /// Unlike the menu-item overload, this one catches and tracks its own errors, including the
        /// inner exception, and does not check whether the section list is empty.
        /// </summary>
        public static async Task InitDrawerPageAsync(Func<IEnumerable<SectionDetail>> GetSectionDetails, Type PushedPageType, Func<NavigationPage> PushedPageFunc,bool ForcedReplace = false)
        {
            try
            {
                var currentPage = GetCurrentPage();
                // Does nothing when the current page already has the requested type, unless a
                // replace is forced.
                if (!ForcedReplace && currentPage?.GetType().Equals(PushedPageType) == true)
                {
                    return;
                }

                if (PushedPageFunc == null)
                    throw new Exception("PushedPageFunc is null");

                var result = await Task.Run(() =>
                {
                    // Called only to fill the section cache before the drawer is built; its result
                    // is discarded.
                    GetSectionDetails?.Invoke();
                    return GetDrawerPage(PushedPageType, PushedPageFunc, true);
                });
                if (drawerPage == null)
                    throw new Exception("Drawer page get by function  DrawerPage.GetDrawerPage is null");

                 Device.BeginInvokeOnMainThread(()=>
                {
                    try
                    {
                        Application.Current.MainPage = result;
                        drawerPage.IsPresented = false;
                    }
                    catch (Exception exc)
                    {
                        AppCenterMethods.TrackError(exc);
                    }
                });
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
                if (ex.InnerException != null)
                    AppCenterMethods.TrackError(ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the topmost visible page, which is the last page on the relevant navigation
        /// stack; this is null when that stack is empty.
        /// </summary>
        public static Page GetCurrentPage()
        {
            var MainPage = Application.Current.MainPage;
            // With a NavigationPage root, its top page is used; with a drawer, the top of the
            // detail's stack, or the detail itself when it is not a NavigationPage.
            if (MainPage is NavigationPage NavPage)
            {
                return NavPage.Navigation.NavigationStack.LastOrDefault();
            }
            else if (MainPage is MasterDetailPage masterDetailPage)
            {
                if (masterDetailPage.Detail is NavigationPage detailNavigationPage)
                {
                    return detailNavigationPage.Navigation.NavigationStack.LastOrDefault();
                }
                else
                    return masterDetailPage.Detail;
            }
            return Application.Current.MainPage;
        }

        /// <summary>
        /// Without a logged-in user, MainPage becomes a LogIn page whose callback builds the drawer
        /// on Home; otherwise the drawer is built directly.
        /// </summary>
        public static Task SetMainPageAsLandingPage(bool ForceReplace = false)
        {
            if (!LoginHelper.IsUserLoggedIn)
            {
                var loginPage = new LogIn(new Action(() => InitDrawerPageAsync(GetSectionDetails, new HomeMenuItem { Id = MenuItemType.Home }, ForceReplace)));
                return Device.InvokeOnMainThreadAsync(() =>
                {
                    try
                    {
                        // Exceptions from setting the main page are caught and ignored.
                        Application.Current.MainPage = loginPage;
                    }
                    catch (Exception)
                    {
                    }
                });

            }
            return InitDrawerPageAsync(GetSectionDetails, new HomeMenuItem { Id = MenuItemType.Home }, ForceReplace);
        }

        /// <summary>
        /// Falls back first to the Home section, then to a bare Home item with no title; e.g.
        /// asking for Chat when no section lists Chat yields the Home section's DisplayName.
        /// </summary>
        internal static HomeMenuItem GetMenuItemType(MenuItemType menuItemType)
        {
            var list = GetSectionDetails();
            if (list == null)
                return new HomeMenuItem { Id = MenuItemType.Home };
            var menuItem = list.FirstOrDefault(x => x.MenuItemType == menuItemType) ?? 
                list.FirstOrDefault(x => x.MenuItemType == MenuItemType.Home);

            if (menuItem == null)
                return new HomeMenuItem { Id = MenuItemType.Home };

            return new HomeMenuItem
            {
                Id = menuItem.MenuItemType,
                LoginRequired = menuItem.IsLoginRequired,
                Title = menuItem.DisplayName
            };
        }

        /// <summary>
        /// A null or empty cache triggers a fresh ApiCalls.GetSectionDetail call for
        /// CommonData.EventId, so an empty result is fetched again on every call.
        /// </summary>
        public static IEnumerable<SectionDetail> GetSectionDetails()
        {
            if (SectionDetails ==null || SectionDetails.Count < 1)
            {
                SectionDetails = BusinessLogic.ApiCalls.GetSectionDetail(CommonData.EventId);
            }
            return SectionDetails;
        }

        /// <summary>
        /// Built from GetSectionDetails and reset to null by the logout handler.
        /// </summary>
        public static IDictionary<MenuItemType, SectionDetail> GetSectionDetailsAsDictionary()
        {
            // Built once per login and then reused. ToDictionary throws if two sections share a
            // MenuItemType.
            return SectionDetailsDictionary ?? (SectionDetailsDictionary = GetSectionDetails().ToDictionary(x => x.MenuItemType, x => x));
        }

        /// <summary>
        /// Returns null for page types that are not in the mapping; for a shared type like
        /// CommingSoonPage the first menu type in its group is used.
        /// </summary>
        public static SectionDetail GetSectionDetail(Type type)
        {
            SectionDetail sectionDetail = null;
            if (InvertedMenuPagesMapping.Contains(type))
            {
                var menuItemType = InvertedMenuPagesMapping[type]?.FirstOrDefault();
                if (!menuItemType.HasValue)
                    return sectionDetail;
                sectionDetail = GetSectionDetailsAsDictionary().GetValue(menuItemType.Value);
            }
            return sectionDetail;
        }

        /// <summary>
        /// Shows a No/Yes confirmation popup; only the "Yes" reply calls LoginHelper.LogOut.
        /// </summary>
        public static void OnLogOutAction()
        {
            try
            {
                void action(string result)
                {
                    if (result.Equals("Yes"))
                    {
                        LoginHelper.LogOut();
                    }
                }
                Application.Current.MainPage.Navigation.PushPopupAsync(new DisplayAlertPopup(action, "Are you sure you want to logout ?", new string[] { "No", "Yes" }));
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
        }
    }
}
