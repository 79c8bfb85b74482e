using ConclaveApp.CommonUtilities;
using ConclaveApp.CustomRenderers;
using ConclaveApp.Helpers;
using ConclaveApp.ProjectsOpportunities.Models;
using ConclaveApp.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ConclaveApp.ProjectsOpportunities.Views
{
    public partial class ProjectsPage : BaseContentPage
    {
        /// <summary>
        /// Each country row shows only the country name, indented 10 from the left edge.
        /// </summary>
        DataTemplate CreateCountryItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var countryLabel = new Label
                {
                    Margin = new Thickness(10, 0, 0, 0),
                    VerticalOptions = LayoutOptions.Center
                };
                countryLabel.SetBinding(Label.TextProperty, "CountryName");

                var layout = new StackLayout { Padding = new Thickness(5) };
                layout.Children.Add(countryLabel);

                return new ViewCell { View = layout };
            });
        }

        DataTemplate CreateSectorItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid { Padding = new Thickness(5, 0, 0, 5) };
                // The fixed 30-wide first column holds the 24x24 checkbox. The star column gives
                // the sector name the remaining width.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var selectCheckBox = new CheckBox
                {
                    StyleId = "SelectAllCheckBox_Sector",
                    HeightRequest = 24,
                    WidthRequest = 24,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                Grid.SetColumn(selectCheckBox, 0);
                // The checkbox's context is the sector row itself, so the CheckedChanged handler
                // can reach the row through the sender. The handler can also run when binding sets
                // IsChecked from an item whose IsSelected is already true, not only on taps.
                selectCheckBox.SetBinding(BindableObject.BindingContextProperty, ".");
                selectCheckBox.CheckedChanged += CheckBox_CheckedChanged;
                selectCheckBox.SetBinding(CheckBox.IsCheckedProperty, "IsSelected");
                grid.Children.Add(selectCheckBox);

                var sectorLabel = new Label { HorizontalOptions = LayoutOptions.FillAndExpand };
                Grid.SetColumn(sectorLabel, 1);
                sectorLabel.SetBinding(Label.TextProperty, "SectorName");
                grid.Children.Add(sectorLabel);

                return new ViewCell { View = grid };
            });
        }
    }
}
