/*
 * Builds the drawer's menu once, in the constructor, from DrawerPage.GetSectionDetails. A section
 * becomes a HomeMenuItem row with its id, title and login flag when it is available in the drawer
 * or in both places and DrawerPage.MenuPagesMapping has an entry for its type.
 */
using ConclaveApp.Helpers;
using ConclaveApp.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ConclaveApp.Views
{
    /// <summary>
    /// The drawer's menu: the server's sections marked Drawer or Both that have a page.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DrawerPageMaster : ContentPage
    {
        public ListView ListView => MenuItemsListView;

        public DrawerPageMaster()
        {
            InitializeComponent();
            MenuItemsListView.ItemsSource = GetMenuItems();
        }

        static List<HomeMenuItem> GetMenuItems()
        {
            try
            {
                // A null section list gives an empty menu, and so does any exception, after it is
                // tracked. Rows keep the order of the server's list.
                return (DrawerPage.GetSectionDetails() ?? Enumerable.Empty<SectionDetail>())
                    .Where(x => (x.Availablility == BindIn.Drawer || x.Availablility == BindIn.Both) && DrawerPage.MenuPagesMapping.ContainsKey(x.MenuItemType))
                    .Select(x => new HomeMenuItem { Id = x.MenuItemType, Title = x.DisplayName, LoginRequired = x.IsLoginRequired })
                    .ToList();
            }
            catch (Exception ex)
            {
                ex.TrackError();
                return new List<HomeMenuItem>();
            }
        }
    }
}
