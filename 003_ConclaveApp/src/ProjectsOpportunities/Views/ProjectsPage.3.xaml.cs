using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ConclaveApp.ViewModel;
using ConclaveApp.Models;
using ConclaveApp.CustomRenderers;
using FFImageLoading.Forms;
using Xamarin.Essentials;
using ConclaveApp.Views;
using ConclaveApp.Helpers;
using ConclaveApp.Helpers.Converters;
using Microsoft.AppCenter.Crashes;
using PagingList;

namespace ConclaveApp.ProjectsOpportunities.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProjectsPage : BaseContentPage
    {
        private Grid MainGrid;
        private IndexedListView MainList;
        private Label CountryText;
        private StorageImage dropdown;
        private StorageImage CrossImgCoun;
        private Label Sectortxt;
        private StorageImage DropdownSec;
        private StorageImage CrossImgSec;
        private Label Totlecount;
        private StackLayout SellectAll;
        private CheckBox chkSelectAll;
        private StorageImage BookMarkChecBox;
        private Label BookmarkCheckBox;
        private Button Downloabtn;
        private Grid dilog_popup_Country;
        private Label lblCountry;
        private Entry EntSearchCountry;
        private Image imgSearchCountry;
        private StorageImage imgCloseCountry;
        private StackLayout lblrecord;
        private ListView popuplist;
        private Grid dilog_popup_sector;
        private Label lblSector;
        private Entry EntSearchSector;
        private Image imgSearchSector;
        private StorageImage imgCloseSector;
        private StackLayout lblrecords;
        private ListView popuplists;
        private CheckBox SelectAllCheckBox_Sector;
        private CustomActivityIndicator Indicator;

        public ProjectsPage()
        {

            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
        }

        /// <summary>
        /// Builds the whole view tree in code. Children added later to the root grid draw on top,
        /// so the indicator covers both popups and the popups cover the list.
        /// </summary>
        private void InitializeComponent()
        {
            Resources = new ResourceDictionary();
            Resources.Add("invertBoolenConverter", new InvertBoolenConverter());

            var gray = (Color)Application.Current.Resources["gray"];
            var mainColor = (Color)Application.Current.Resources["MainColor"];
            var transBlack = (Color)Application.Current.Resources["TransBlack"];
            Color entryColor = Device.RuntimePlatform == Device.iOS
                ? gray
                : (Device.RuntimePlatform == Device.Android ? Color.White : Color.Default);
            double smallSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            double defaultSize = Device.GetNamedSize(NamedSize.Default, typeof(Label));
            var imageConverter = new CustomImageConverter();

            TapGestureRecognizer OnTap(EventHandler handler)
            {
                var recognizer = new TapGestureRecognizer();
                recognizer.Tapped += handler;
                return recognizer;
            }

            // Country filter
            CountryText = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 12,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                LineBreakMode = LineBreakMode.TailTruncation,
                Text = "Select country",
                TextColor = gray
            };
            dropdown = new StorageImage { HeightRequest = 15, HorizontalOptions = LayoutOptions.End, WidthRequest = 15 };
            dropdown.SetValue(StorageImage.SourceProperty, imageConverter.ConvertFromInvariantString("dropdown.png"));
            CrossImgCoun = new StorageImage { HeightRequest = 15, HorizontalOptions = LayoutOptions.End, IsVisible = false, WidthRequest = 15 };
            CrossImgCoun.SetValue(StorageImage.SourceProperty, imageConverter.ConvertFromInvariantString("BlackCross.png"));
            CrossImgCoun.GestureRecognizers.Add(OnTap(TapGestureRecognizer_Tapped_10));

            var countryFrame = new Frame
            {
                Padding = 10,
                BorderColor = Color.LightGray,
                CornerRadius = 5,
                HasShadow = false,
                Content = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 20,
                    Children = { CountryText, dropdown, CrossImgCoun }
                }
            };
            Grid.SetColumn(countryFrame, 0);
            countryFrame.GestureRecognizers.Add(OnTap(TapGestureRecognizer_Tapped));

            // Sector filter
            Sectortxt = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 12,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                LineBreakMode = LineBreakMode.TailTruncation,
                Text = "Select sector",
                TextColor = gray
            };
            DropdownSec = new StorageImage { HeightRequest = 15, WidthRequest = 15 };
            DropdownSec.SetValue(StorageImage.SourceProperty, imageConverter.ConvertFromInvariantString("dropdown.png"));
            CrossImgSec = new StorageImage { HeightRequest = 15, HorizontalOptions = LayoutOptions.End, IsVisible = false, WidthRequest = 15 };
            CrossImgSec.SetValue(StorageImage.SourceProperty, imageConverter.ConvertFromInvariantString("BlackCross.png"));
            CrossImgSec.GestureRecognizers.Add(OnTap(TapGestureRecognizer_Tapped_9));

            var sectorFrame = new Frame
            {
                Padding = 10,
                BorderColor = Color.LightGray,
                CornerRadius = 5,
                HasShadow = false,
                Content = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 20,
                    Children = { Sectortxt, DropdownSec, CrossImgSec }
                }
            };
            Grid.SetColumn(sectorFrame, 1);
            sectorFrame.GestureRecognizers.Add(OnTap(TapGestureRecognizer_Tapped_5));

            var filterGrid = new Grid
            {
                Padding = new Thickness(10, 0, 10, 0),
                ColumnSpacing = 20,
                HorizontalOptions = LayoutOptions.Center,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            filterGrid.Children.Add(countryFrame);
            filterGrid.Children.Add(sectorFrame);

            var separator = new BoxView
            {
                Margin = new Thickness(0, 10, 0, 0),
                BackgroundColor = Color.DarkGray,
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            // Count and select all
            Totlecount = new Label
            {
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = true,
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Center
            };
            chkSelectAll = new CheckBox { HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Center };
            chkSelectAll.CheckedChanged += SelectAllCheckChanged;
            SellectAll = new StackLayout
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    new Label
                    {
                        FontAttributes = FontAttributes.Bold,
                        FontSize = smallSize,
                        HorizontalOptions = LayoutOptions.EndAndExpand,
                        Text = "Select All",
                        VerticalOptions = LayoutOptions.Center
                    },
                    chkSelectAll
                }
            };
            var countRow = new StackLayout
            {
                HeightRequest = 40,
                Orientation = StackOrientation.Horizontal,
                Children = { Totlecount, SellectAll }
            };

            // Bookmarks
            BookMarkChecBox = new StorageImage { VerticalOptions = LayoutOptions.Center };
            BookMarkChecBox.SetValue(StorageImage.SourceProperty, imageConverter.ConvertFromInvariantString("bookmark2.png"));
            BookmarkCheckBox = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = smallSize,
                Text = "Tap here for bookmarked projects",
                VerticalOptions = LayoutOptions.Center
            };
            var bookmarkLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Start,
                IsVisible = true,
                Orientation = StackOrientation.Horizontal,
                Spacing = 5,
                Margin = new Thickness(0, 0, 0, 5),
                Children = { BookMarkChecBox, BookmarkCheckBox }
            };
            bookmarkLayout.GestureRecognizers.Add(OnTap(TapGestureRecognizer_Tapped_13));

            var headerLayout = new StackLayout
            {
                Spacing = 0,
                Children = { filterGrid, separator, countRow, bookmarkLayout }
            };

            MainList = new IndexedListView
            {
                HasUnevenRows = true,
                IsPullToRefreshEnabled = true,
                SelectionMode = ListViewSelectionMode.None,
                SeparatorColor = Color.White,
                SeparatorVisibility = SeparatorVisibility.None,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Header = headerLayout,
                ItemTemplate = new DataTemplate(new ProjectsItemTemplate { root = this }.LoadDataTemplate)
            };
            Grid.SetRow(MainList, 0);

            Downloabtn = new Button
            {
                Margin = new Thickness(-20, 0, -20, 0),
                Padding = 10,
                BackgroundColor = mainColor,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
                Text = "DOWNLOAD",
                VerticalOptions = LayoutOptions.End
            };
            Downloabtn.Clicked += Downloabtn_Clicked;
            Grid.SetRow(Downloabtn, 1);

            MainGrid = new Grid
            {
                Padding = new Thickness(20, 10, 20, 0),
                RowSpacing = 8,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            MainGrid.Children.Add(MainList);
            MainGrid.Children.Add(Downloabtn);

            // Country popup
            lblCountry = new Label
            {
                FontSize = 16,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = "Search",
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center
            };
            EntSearchCountry = new Entry
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
                Placeholder = "Search",
                PlaceholderColor = Color.White,
                VerticalOptions = LayoutOptions.Center,
                TextColor = entryColor
            };
            EntSearchCountry.TextChanged += EntSearchCountry_TextChanged;
            imgSearchCountry = new Image
            {
                HorizontalOptions = LayoutOptions.End,
                Source = "search.png",
                VerticalOptions = LayoutOptions.Center
            };
            imgSearchCountry.GestureRecognizers.Add(OnTap(TapGestureRecognizer_Tapped_3));
            imgCloseCountry = new StorageImage
            {
                HeightRequest = 20,
                HorizontalOptions = LayoutOptions.End,
                IsVisible = false,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 20
            };
            imgCloseCountry.SetValue(StorageImage.SourceProperty, imageConverter.ConvertFromInvariantString("Cross.png"));
            Grid.SetColumn(imgCloseCountry, 1);
            imgCloseCountry.GestureRecognizers.Add(OnTap(TapGestureRecognizer_Tapped_4));

            var countrySearchLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { lblCountry, EntSearchCountry, imgSearchCountry, imgCloseCountry }
            };
            Grid.SetRow(countrySearchLayout, 0);
            Grid.SetColumn(countrySearchLayout, 0);
            Grid.SetColumnSpan(countrySearchLayout, 2);
            countrySearchLayout.GestureRecognizers.Add(OnTap(TapGestureRecognizer_Tapped_3));

            var countrySearchBar = new Grid
            {
                Padding = 10,
                BackgroundColor = mainColor,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(9, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) }
                }
            };
            Grid.SetRow(countrySearchBar, 0);
            countrySearchBar.Children.Add(countrySearchLayout);

            lblrecord = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
                Children =
                {
                    new Label
                    {
                        FontAttributes = FontAttributes.Bold,
                        FontSize = defaultSize,
                        HorizontalOptions = LayoutOptions.Center,
                        Text = "No record found.",
                        TextColor = gray,
                        VerticalOptions = LayoutOptions.Center
                    }
                }
            };
            Grid.SetRow(lblrecord, 1);

            popuplist = new ListView
            {
                RowHeight = 40,
                SeparatorVisibility = SeparatorVisibility.None,
                ItemTemplate = new DataTemplate(new CountryItemTemplate { root = this }.LoadDataTemplate)
            };
            popuplist.ItemSelected += Popuplist_ItemSelected;
            Grid.SetRow(popuplist, 1);

            var countryCloseLabel = new Label
            {
                FontSize = 16,
                HorizontalOptions = LayoutOptions.Center,
                Text = "Close",
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center
            };
            countryCloseLabel.GestureRecognizers.Add(OnTap(TapGestureRecognizer_Tapped_Country));
            var countryFooter = new StackLayout
            {
                Padding = 10,
                BackgroundColor = mainColor,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { countryCloseLabel }
            };
            Grid.SetRow(countryFooter, 2);

            var countryDialog = new Grid
            {
                Margin = 30,
                BackgroundColor = Color.White,
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(60) },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            countryDialog.Children.Add(countrySearchBar);
            countryDialog.Children.Add(lblrecord);
            countryDialog.Children.Add(popuplist);
            countryDialog.Children.Add(countryFooter);

            dilog_popup_Country = new Grid
            {
                BackgroundColor = transBlack,
                IsVisible = false
            };
            dilog_popup_Country.Children.Add(new Grid { BackgroundColor = Color.FromHex("#C8000000") });
            dilog_popup_Country.Children.Add(countryDialog);

            // Sector popup
            lblSector = new Label
            {
                FontSize = 16,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = "Search",
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center
            };
            EntSearchSector = new Entry
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
                Placeholder = "Search",
                VerticalOptions = LayoutOptions.Center,
                TextColor = entryColor,
                PlaceholderColor = entryColor
            };
            EntSearchSector.TextChanged += EntSearchSector_TextChanged;
            imgSearchSector = new Image
            {
                HorizontalOptions = LayoutOptions.End,
                Source = "search.png",
                VerticalOptions = LayoutOptions.Center
            };
            imgSearchSector.GestureRecognizers.Add(OnTap(TapGestureRecognizer_Tapped_1));
            imgCloseSector = new StorageImage
            {
                HeightRequest = 20,
                HorizontalOptions = LayoutOptions.End,
                IsVisible = false,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 20
            };
            imgCloseSector.SetValue(StorageImage.SourceProperty, imageConverter.ConvertFromInvariantString("Cross.png"));
            imgCloseSector.GestureRecognizers.Add(OnTap(TapGestureRecognizer_Tapped_2));

            var sectorSearchLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { lblSector, EntSearchSector, imgSearchSector, imgCloseSector }
            };
            Grid.SetRow(sectorSearchLayout, 0);
            Grid.SetColumn(sectorSearchLayout, 0);
            Grid.SetColumnSpan(sectorSearchLayout, 2);
            sectorSearchLayout.GestureRecognizers.Add(OnTap(TapGestureRecognizer_Tapped_1));

            var sectorSearchBar = new Grid
            {
                Padding = 10,
                BackgroundColor = mainColor,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(9, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) }
                }
            };
            Grid.SetRow(sectorSearchBar, 0);
            sectorSearchBar.Children.Add(sectorSearchLayout);

            lblrecords = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
                Children =
                {
                    new Label
                    {
                        FontAttributes = FontAttributes.Bold,
                        FontSize = defaultSize,
                        HorizontalOptions = LayoutOptions.Center,
                        Text = "No record found.",
                        TextColor = gray,
                        VerticalOptions = LayoutOptions.Center
                    }
                }
            };
            Grid.SetRow(lblrecords, 1);

            SelectAllCheckBox_Sector = new CheckBox
            {
                HeightRequest = 24,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                IsChecked = false,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 24
            };
            SelectAllCheckBox_Sector.CheckedChanged += SelectAllCheckBox_Sector_CheckedChanged;
            Grid.SetColumn(SelectAllCheckBox_Sector, 0);
            var sectorSelectAllLabel = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = "Select All"
            };
            Grid.SetColumn(sectorSelectAllLabel, 1);
            var sectorListHeader = new Grid
            {
                Padding = new Thickness(5, 0, 0, 5),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(30) },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            sectorListHeader.Children.Add(SelectAllCheckBox_Sector);
            sectorListHeader.Children.Add(sectorSelectAllLabel);

            popuplists = new ListView
            {
                HasUnevenRows = true,
                SelectionMode = ListViewSelectionMode.None,
                SeparatorVisibility = SeparatorVisibility.None,
                Header = sectorListHeader,
                ItemTemplate = new DataTemplate(new SectorItemTemplate { root = this }.LoadDataTemplate)
            };
            Grid.SetRow(popuplists, 1);

            var sectorOkLabel = new Label
            {
                FontSize = 16,
                HorizontalOptions = LayoutOptions.Center,
                Text = "OK",
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(sectorOkLabel, 0);
            sectorOkLabel.GestureRecognizers.Add(OnTap(TapGestureRecognizer_Tapped_6));
            var sectorCloseLabel = new Label
            {
                FontSize = 16,
                HorizontalOptions = LayoutOptions.Center,
                Text = "Close",
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(sectorCloseLabel, 1);
            sectorCloseLabel.GestureRecognizers.Add(OnTap(TapGestureRecognizer_Tapped_7));
            var sectorFooter = new Grid
            {
                Padding = 10,
                BackgroundColor = mainColor,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            Grid.SetRow(sectorFooter, 2);
            sectorFooter.Children.Add(sectorOkLabel);
            sectorFooter.Children.Add(sectorCloseLabel);

            var sectorDialog = new Grid
            {
                Margin = 30,
                BackgroundColor = Color.White,
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(60) },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            sectorDialog.Children.Add(sectorSearchBar);
            sectorDialog.Children.Add(lblrecords);
            sectorDialog.Children.Add(popuplists);
            sectorDialog.Children.Add(sectorFooter);

            dilog_popup_sector = new Grid
            {
                BackgroundColor = transBlack,
                IsVisible = false
            };
            dilog_popup_sector.Children.Add(sectorDialog);

            Indicator = new CustomActivityIndicator
            {
                IsVisible = false,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var rootGrid = new Grid();
            rootGrid.Children.Add(MainGrid);
            rootGrid.Children.Add(dilog_popup_Country);
            rootGrid.Children.Add(dilog_popup_sector);
            rootGrid.Children.Add(Indicator);
            Content = rootGrid;
        }

        #region Selectall
        /// <summary>
        /// Applies the select-all box to every project in the list. When checked, it also locks
        /// pull-to-refresh and bookmarking and shows the download button.
        /// </summary>
        public void SelectAllCheckChanged(object sender, CheckedChangedEventArgs e)
        {
            try
            {

                if ((IndexedListView)MainList != null)
                {


                    // Cast throws if ItemsSource is null or holds anything but ProjectssList; the
                    // catch below reports that.
                    IEnumerable<ProjectssList> list = ((IndexedListView)MainList).ItemsSource.Cast<ProjectssList>() as IEnumerable<ProjectssList>;


                    // With 250 or more items, only IsSelected changes. Pull-to-refresh, bookmark
                    // state and the download button are left as they were.
                    if (list.Count() >= 250)
                    {
                        foreach (var item in list)
                        {

                            if (e.Value == true)
                            {
                                chkSelectAll.IsChecked = true;
                                item.IsSelected = true;
                            }
                            else
                            {
                                chkSelectAll.IsChecked = false;
                                item.IsSelected = false;
                            }



                        }
                        return;
                    }

                    foreach (var item in list)
                    {
                        // This reads the box itself, not e.Value. The list-wide flags are
                        // rewritten once per item, so an empty list leaves the download button
                        // unchanged.
                        if (chkSelectAll.IsChecked == true)
                        {
                            item.IsSelected = true;
                            ((IndexedListView)MainList).IsPullToRefreshEnabled = false;
                            item.IsBookMarkEnable = false;
                            Downloabtn.IsVisible = true;
                        }
                        else
                        {
                            item.IsSelected = false;
                            ((IndexedListView)MainList).IsPullToRefreshEnabled = true;
                            item.IsBookMarkEnable = true;
                            Downloabtn.IsVisible = false;
                        }
                    }

                    // Pull-to-refresh is only locked when no refresh is already running.
                    if (chkSelectAll.IsChecked == true && MainList.IsRefreshing == false)
                    {
                        ((IndexedListView)MainList).IsPullToRefreshEnabled = false;
                    }
                    else
                    {
                        
                        ((IndexedListView)MainList).IsPullToRefreshEnabled = true;
                    }


                }
            }
            catch (Exception ex)
            {
             // Errors are reported to App Center instead of crashing the page.
             Crashes.TrackError(ex);
            }
        }

        #endregion

    }
}   
