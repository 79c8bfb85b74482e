/*
 * Delegates tab page that first shows a single loading tab, then replaces it with one
 * DelegatesPage per tab descriptor fetched for the current event. TabLoadingPennal calls the API
 * and posts the result back through a callback. AddTab keeps or rebuilds the static per-tab
 * ApiParameters and reselects the tab index that OnDisappearing saved. Every constructor resets
 * both statics, so saved state lasts only while the same instance reappears.
 */
using ConclaveApp.B2B.Delegates.Model;
using ConclaveApp.CommonUtilities;
using ConclaveApp.CustomRenderers;
using ConclaveApp.Delegates.Models;
using ConclaveApp.Helpers;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ConclaveApp.Delegates.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DelegateTabbedPage : BaseTabbedPage
    {
        private bool FirstTime;
        private bool _showBookmarked;
        /// <summary>
        /// Static, so it is shared by every instance. -1 means no saved tab. Every constructor
        /// resets it to -1 and clears ApiParameters.
        /// </summary>
        public static int SelectedTabIndex;
        private bool _BookmarkOption = true;
        public static List<ApiParameterModel> ApiParameters;
        /// <summary>
        /// Null unless the third constructor was used.
        /// </summary>
        private bool? _attendanceType;
        private string eventDate;

        public DelegateTabbedPage()
        {
            InitializeComponent();
            FirstTime = true;
            Title = "Delegates List";
            ApiParameters = null;
            SelectedTabIndex = -1;
        }

        public DelegateTabbedPage(bool showBookmarked)
        {
            InitializeComponent();
            _showBookmarked = showBookmarked;
            FirstTime = true;
            ApiParameters = null;
            SelectedTabIndex = -1;
        }

        /// <summary>
        /// BookmarkOption defaults to true, matching the field's initial value, and is passed to
        /// every tab page.
        /// </summary>
        public DelegateTabbedPage(bool attendanceType, string eventDate, bool BookmarkOption = true)
        {
            InitializeComponent();
            _attendanceType = attendanceType;
            _BookmarkOption = BookmarkOption;
            this.eventDate = eventDate;
            FirstTime = true;
            ApiParameters = null;
            SelectedTabIndex = -1;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();            
            if (FirstTime)
            {
                // The loading page sits in the tabs while the fetch runs; its callback hands the
                // TabList to AddTab, which clears it away.
                Children.Add(new TabLoadingPennal((TabList x) =>
                {
                    AddTab(x);
                }));
            }
        }


        private void AddTab(TabList tabList)
        {
            try
            {
                if (tabList != null && tabList.tabList.Count > 0)
                {

                    Children.Clear();

                    // Saved parameters are reused only when their count matches the tab count: 3
                    // saved and 3 tabs keeps them, while 4 tabs rebuilds all 4 with the event id
                    // and bookmark flag.
                    if (ApiParameters == null || ApiParameters.Count != tabList.tabList.Count)
                    {
                        ApiParameters = new List<ApiParameterModel>();
                        for (int i = 0; i < tabList.tabList.Count; i++)
                        {
                            ApiParameters.Add(new ApiParameterModel()
                            {
                                EventId = CommonData.EventId,
                                IsShortList = _showBookmarked
                            });
                        }
                    }
                                       
                    // Tab i uses ApiParameters[i], so both lists depend on the order of tabList.
                    for (int i = 0; i < tabList.tabList.Count; i++)
                    {
                        Children.Add(new DelegatesPage(tabList.tabList[i].TabId, tabList.buttonList, ApiParameters[i], ApiParameters[i].IsShortList, _attendanceType, eventDate, _BookmarkOption) { Title = tabList.tabList[i].DisplayName });
                    }
                }
                // Restores the earlier tab; a saved index 2 with only 2 tabs is skipped and the
                // current page is left as is.
                if (SelectedTabIndex != -1 && Children.Count > SelectedTabIndex)
                {
                    CurrentPage = Children[SelectedTabIndex];
                }
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // IndexOf gives -1 when CurrentPage is not a child, which matches the no-saved-tab
            // value.
            SelectedTabIndex = Children.IndexOf(CurrentPage);
        }
    }


    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TabLoadingPennal : ContentPage
    {
        private Action<TabList> _onTabsLoaded;
        TabList result;
        public TabLoadingPennal(Action<TabList> onTabsLoaded)
        {
            InitializeComponent();
            _onTabsLoaded = onTabsLoaded;
            LoadTabDetails();
        }

       
        private async void LoadTabDetails()
        {
            // The indicator stays visible until AddTab removes this page on a non-empty result.
            Indicator.IsVisible = true;
            result = await ApiCalls.GetDelegateTabs(CommonData.EventId);
            // Posted, so the answer is handled after this tab was added even when the call finished at once.
            Device.BeginInvokeOnMainThread(() => _onTabsLoaded(result));
        }
    }
}
