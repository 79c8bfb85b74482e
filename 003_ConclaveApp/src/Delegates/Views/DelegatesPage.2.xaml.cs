using Xamarin.Forms;
using ConclaveApp.Helpers;
using ConclaveApp.Helpers.Converters;
using ConclaveApp.CustomRenderers;
using ConclaveApp.PagingLists;
using ConclaveApp.Views;

namespace ConclaveApp.Delegates.Views
{
    public partial class DelegatesPage : BaseContentPage
    {
        //Controls
        private SearchBar MainSearchBar;
        private StackLayout BookmarkedCheckBox;
        private StorageImage BookMarkChecBox;
        private Label BookmarkCheckBox;
        private IndexedListView MainListView;
        private Label Totle;
        private StackLayout StkSelect;
        private Label selectText;
        private CheckBox chkSelectAll;
        private StackLayout stkButton;
        private Frame btnProfile;
        private Frame btnList;
        private CustomActivityIndicator Indicator;

        private static T GetAppResource<T>(string key)
        {
            // Throws if the key is absent from the app resources or holds a different type.
            return (T)Application.Current.Resources[key];
        }

        /// <summary>
        /// The busy indicator is added last and spans all four rows, so it draws over the whole
        /// page.
        /// </summary>
        private void InitializeComponent()
        {
            //Resources
            Resources = new ResourceDictionary();
            Resources.Add("stringToBoolenConverter", new StringToBoolenConverter());
            Resources.Add("invertBoolenConverter", new InvertBoolenConverter());
            Resources.Add("texttoUpperConverter", new TextToUpperCaseConverter());
            Resources.Add("trueToBindConverter", new TrueToBindConverter());

            var detailLableStyle = new Style(typeof(Label))
            {
                BasedOn = GetAppResource<Style>("LabelIsVisibleBehaviorStyleOneTime")
            };
            detailLableStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand });
            detailLableStyle.Setters.Add(new Setter { Property = Label.LineBreakModeProperty, Value = LineBreakMode.TailTruncation });
            Resources.Add("DetailLableStyle", detailLableStyle);

            var masterCardTemplate = new DataTemplate(LoadMasterCardTemplate);
            Resources.Add("MasterCardTemplate", masterCardTemplate);

            //Main grid
            var mainGrid = new Grid { RowSpacing = 0 };
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            //Search area
            var searchLayout = new StackLayout
            {
                BackgroundColor = GetAppResource<Color>("lightgray")
            };
            Grid.SetRow(searchLayout, 0);
            var searchLayoutTap = new TapGestureRecognizer();
            searchLayoutTap.Tapped += TapGestureRecognizer_Tapped_1;
            searchLayout.GestureRecognizers.Add(searchLayoutTap);

            MainSearchBar = new SearchBar
            {
                BackgroundColor = GetAppResource<Color>("lightgray"),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(SearchBar)),
                Placeholder = "Search (Name/Country/Sector)",
                PlaceholderColor = GetAppResource<Color>("MainColor"),
                TextColor = GetAppResource<Color>("MainColor")
            };
            MainSearchBar.SearchButtonPressed += SearchBar_SearchButtonPressed;
            MainSearchBar.TextChanged += MainSearchBar_TextChanged;
            searchLayout.Children.Add(MainSearchBar);

            BookmarkedCheckBox = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Start,
                IsVisible = true,
                Orientation = StackOrientation.Horizontal,
                Spacing = 5,
                Margin = new Thickness(10, 0, 10, 5)
            };

            BookMarkChecBox = new StorageImage { VerticalOptions = LayoutOptions.Center };
            BookMarkChecBox.SetValue(StorageImage.SourceProperty, new CustomImageConverter().ConvertFromInvariantString("bookmark2.png"));
            BookmarkedCheckBox.Children.Add(BookMarkChecBox);

            BookmarkCheckBox = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                Text = "Tap here for bookmarked delegate",
                VerticalOptions = LayoutOptions.Center
            };
            BookmarkedCheckBox.Children.Add(BookmarkCheckBox);

            searchLayout.Children.Add(BookmarkedCheckBox);
            mainGrid.Children.Add(searchLayout);

            //List
            MainListView = new IndexedListView
            {
                HasUnevenRows = true,
                IsPullToRefreshEnabled = true,
                ItemTemplate = masterCardTemplate
            };
            Grid.SetRow(MainListView, 2);
            MainListView.SetBinding(ListView.IsRefreshingProperty, new Binding("IsBusy", source: this));
            MainListView.ItemSelected += MainListView_ItemSelected;

            var headerLayout = new StackLayout
            {
                Padding = new Thickness(20, 10, 20, 5),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
                Orientation = StackOrientation.Horizontal
            };

            Totle = new Label
            {
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Center
            };
            headerLayout.Children.Add(Totle);

            StkSelect = new StackLayout
            {
                HorizontalOptions = LayoutOptions.End,
                IsVisible = false,
                Orientation = StackOrientation.Horizontal
            };

            selectText = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Text = "Select All",
                TextColor = GetAppResource<Color>("gray"),
                VerticalOptions = LayoutOptions.Center
            };
            StkSelect.Children.Add(selectText);

            chkSelectAll = new CheckBox
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.End
            };
            chkSelectAll.CheckedChanged += SelectAllCheckChanged;
            StkSelect.Children.Add(chkSelectAll);

            headerLayout.Children.Add(StkSelect);
            MainListView.Header = headerLayout;
            mainGrid.Children.Add(MainListView);

            //Buttons
            stkButton = new StackLayout
            {
                Padding = new Thickness(10, 0, 10, 10),
                BackgroundColor = Color.Transparent,
                IsVisible = false,
                Orientation = StackOrientation.Horizontal,
                Spacing = 10
            };
            Grid.SetRow(stkButton, 3);

            btnProfile = new Frame
            {
                Padding = new Thickness(5),
                BackgroundColor = GetAppResource<Color>("MainColor"),
                CornerRadius = 3,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            btnProfile.SetBinding(VisualElement.IsVisibleProperty, "IsActive");
            var profileTap = new TapGestureRecognizer();
            profileTap.Tapped += DowloadClickEvent;
            btnProfile.GestureRecognizers.Add(profileTap);

            var profileContent = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Horizontal
            };
            var profileImage = new StorageImage
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            profileImage.SetValue(StorageImage.SourceProperty, new CustomImageConverter().ConvertFromInvariantString("WhiteDownload.png"));
            profileContent.Children.Add(profileImage);
            var profileLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Center,
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center
            };
            profileLabel.SetBinding(Label.TextProperty, "ButtonText");
            profileContent.Children.Add(profileLabel);
            btnProfile.Content = profileContent;
            stkButton.Children.Add(btnProfile);

            btnList = new Frame
            {
                Padding = new Thickness(5),
                BackgroundColor = GetAppResource<Color>("MainColor"),
                CornerRadius = 3,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            btnList.SetBinding(VisualElement.IsVisibleProperty, "IsActive");
            var listTap = new TapGestureRecognizer();
            listTap.Tapped += ListPdf_Clicked;
            btnList.GestureRecognizers.Add(listTap);

            var listContent = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Horizontal
            };
            var listImage = new StorageImage
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            listImage.SetValue(StorageImage.SourceProperty, new CustomImageConverter().ConvertFromInvariantString("WhiteDownload.png"));
            listContent.Children.Add(listImage);
            var listLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Center,
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center
            };
            listLabel.SetBinding(Label.TextProperty, "ButtonText");
            listContent.Children.Add(listLabel);
            btnList.Content = listContent;
            stkButton.Children.Add(btnList);

            mainGrid.Children.Add(stkButton);

            //Busy indicator
            Indicator = new CustomActivityIndicator { IsVisible = false };
            Grid.SetRowSpan(Indicator, 4);
            mainGrid.Children.Add(Indicator);

            Content = mainGrid;
        }
    }
}
