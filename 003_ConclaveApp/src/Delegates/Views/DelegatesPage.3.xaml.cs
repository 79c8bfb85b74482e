using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using ConclaveApp.CustomRenderers;
using ConclaveApp.Helpers;

namespace ConclaveApp.Delegates.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DelegatesPage : BaseContentPage
    {
        private sealed partial class nc 
        {
            internal object LoadDataTemplate()
            {
                var cell = new ViewCell();
                // Each row gets its own name scope, so the names registered below can repeat in
                // every row without clashing.
                var nameScope = new NameScope();
                NameScope.SetNameScope(cell, nameScope);

                var bookmarkImage = new StorageImage();
                var sendRequestImage = new StorageImage();
                ((INameScope)nameScope).RegisterName("Bookmark", bookmarkImage);
                // An existing StyleId is kept; it falls back to the registered name only when
                // unset.
                if (bookmarkImage.StyleId == null)
                {
                    bookmarkImage.StyleId = "Bookmark";
                }
                ((INameScope)nameScope).RegisterName("BookmarkStorageImage", sendRequestImage);
                if (sendRequestImage.StyleId == null)
                {
                    sendRequestImage.StyleId = "BookmarkStorageImage";
                }

                var grid = new Grid
                {
                    Padding = new Thickness(10),
                    ColumnSpacing = 10,
                    RowSpacing = 1
                };
                // Column 0 is 60 wide to match the photo, column 1 takes the remaining width, and
                // column 2 sizes to the flag and project count that share it.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                var photoStack = new StackLayout { Spacing = 5 };
                Grid.SetColumn(photoStack, 0);

                var photoImage = new CachedImage
                {
                    Aspect = Aspect.AspectFit,
                    ErrorPlaceholder = "Person.png",
                    HeightRequest = 60,
                    HorizontalOptions = LayoutOptions.Center,
                    LoadingPlaceholder = "Person.png",
                    WidthRequest = 60
                };
                photoImage.SetBinding(CachedImage.SourceProperty, "ImageLink");
                photoImage.Transformations.Add(new CircleTransformation());

                var photoGrid = new Grid();
                photoGrid.Children.Add(photoImage);

                // Added after the photo in the same grid cell, so the badge draws over its
                // top-left corner.
                var attendingImage = new CachedImage
                {
                    HorizontalOptions = LayoutOptions.Start,
                    Source = "blinkgreen.gif",
                    VerticalOptions = LayoutOptions.Start,
                    WidthRequest = 20
                };
                attendingImage.SetBinding(VisualElement.IsVisibleProperty, "IsAttendingEvent");
                photoGrid.Children.Add(attendingImage);
                photoStack.Children.Add(photoGrid);

                var meetingStack = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    Orientation = StackOrientation.Horizontal
                };
                // Hides both the bookmark and send-request icons together.
                meetingStack.SetBinding(VisualElement.IsVisibleProperty, "IsVisibleMeetingBookMark");

                bookmarkImage.HorizontalOptions = LayoutOptions.Center;
                bookmarkImage.SetBinding(StorageImage.SourceProperty, "BookmarkedImage");
                bookmarkImage.VerticalOptions = LayoutOptions.Center;
                var bookmarkTap = new TapGestureRecognizer();
                // Gives the recognizer the row item as its BindingContext, so the page handler can
                // tell which attendee was tapped.
                bookmarkTap.SetBinding(BindableObject.BindingContextProperty, ".");
                bookmarkTap.Tapped += root.TapGestureRecognizer_Tapped;
                bookmarkImage.GestureRecognizers.Add(bookmarkTap);
                meetingStack.Children.Add(bookmarkImage);

                sendRequestImage.HorizontalOptions = LayoutOptions.Center;
                sendRequestImage.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("IsNotAvailableForMeeting", converter: (IValueConverter)FindResource("invertBoolenConverter")));
                sendRequestImage.SetBinding(StorageImage.SourceProperty, "SendImage");
                sendRequestImage.VerticalOptions = LayoutOptions.Center;
                var sendRequestTap = new TapGestureRecognizer();
                // The command is resolved against the element named "this" on the page, not the
                // row item, while the parameter passed is the row item.
                sendRequestTap.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("SendMeetingRequestCommand", source: root.FindByName("this")));
                sendRequestTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                sendRequestImage.GestureRecognizers.Add(sendRequestTap);
                meetingStack.Children.Add(sendRequestImage);

                photoStack.Children.Add(meetingStack);
                grid.Children.Add(photoStack);

                var detailsStack = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Spacing = 0
                };
                Grid.SetColumn(detailsStack, 1);

                var fullNameLabel = new Label { FontAttributes = FontAttributes.Bold, FontSize = 15 };
                fullNameLabel.SetBinding(VisualElement.IsVisibleProperty, "IsFullName");
                fullNameLabel.Style = (Style)FindResource("DetailLableStyle");
                fullNameLabel.SetBinding(Label.TextProperty, "FullName");
                fullNameLabel.TextColor = Color.Black;
                detailsStack.Children.Add(fullNameLabel);

                var designationLabel = new Label { FontAttributes = FontAttributes.Bold, FontSize = 14 };
                designationLabel.SetBinding(VisualElement.IsVisibleProperty, "IsDesignation");
                designationLabel.Style = (Style)FindResource("DetailLableStyle");
                designationLabel.SetBinding(Label.TextProperty, "Designation");
                designationLabel.TextColor = Color.Gray;
                detailsStack.Children.Add(designationLabel);

                var companyLabel = new Label { FontSize = 14 };
                companyLabel.SetBinding(VisualElement.IsVisibleProperty, "IsCompanyName");
                companyLabel.Style = (Style)FindResource("DetailLableStyle");
                companyLabel.SetBinding(Label.TextProperty, "CompanyName");
                companyLabel.TextColor = Color.Gray;
                detailsStack.Children.Add(companyLabel);

                var countryLabel = new Label { FontAttributes = FontAttributes.Bold, FontSize = 14 };
                countryLabel.SetBinding(VisualElement.IsVisibleProperty, "IsCountry");
                countryLabel.Style = (Style)FindResource("DetailLableStyle");
                countryLabel.SetBinding(Label.TextProperty, "Country");
                countryLabel.TextColor = Color.Gray;
                detailsStack.Children.Add(countryLabel);

                var mobileLabel = new Label { FontSize = 14 };
                mobileLabel.SetBinding(VisualElement.IsVisibleProperty, "IsMobileVisible");
                mobileLabel.SetBinding(Label.TextProperty, "Mobile");
                mobileLabel.TextColor = (Color)FindResource("gray");
                detailsStack.Children.Add(mobileLabel);

                var requestLabel = new Label { FontSize = 14 };
                // No visibility binding, so this label stays in the layout even when RequestText
                // is empty.
                requestLabel.SetBinding(Label.TextProperty, "RequestText");
                requestLabel.TextColor = (Color)FindResource("MainColor");
                detailsStack.Children.Add(requestLabel);

                grid.Children.Add(detailsStack);

                var flagImage = new StorageImage();
                Grid.SetColumn(flagImage, 2);
                flagImage.SetBinding(VisualElement.IsVisibleProperty, "IsAttendingMeeting");
                // The flag source is fixed rather than bound; only its visibility follows the row
                // item.
                flagImage.SetValue(StorageImage.SourceProperty, new CustomImageConverter().ConvertFromInvariantString("flag.png"));
                flagImage.VerticalOptions = LayoutOptions.Start;
                flagImage.WidthRequest = 35;
                var flagTap = new TapGestureRecognizer();
                // Unlike the bookmark tap, this recognizer gets no binding, so the handler has to
                // reach the row item through the tapped view.
                flagTap.Tapped += root.FlagClicked;
                flagImage.GestureRecognizers.Add(flagTap);
                grid.Children.Add(flagImage);

                var projectCountLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                };
                Grid.SetColumn(projectCountLabel, 2);
                // Any visibility rule for the count comes from this style, not from a binding
                // here.
                projectCountLabel.Style = (Style)FindResource("LabelIsVisibleBehaviorStyleOneTime");
                projectCountLabel.SetBinding(Label.TextProperty, "ProjectCount");
                projectCountLabel.TextColor = Color.Black;
                // End alignment keeps the count below the Start-aligned flag in the shared column.
                projectCountLabel.VerticalOptions = LayoutOptions.End;
                var projectCountTap = new TapGestureRecognizer();
                projectCountTap.Tapped += root.ProjectCountClicked;
                projectCountLabel.GestureRecognizers.Add(projectCountTap);
                grid.Children.Add(projectCountLabel);

                cell.View = grid;
                return cell;
            }

            /// <summary>
            /// Walks parentValues in order, so the nearest parent whose own dictionary holds the
            /// key wins. If none does, the key is read from the application resources, whose
            /// indexer throws KeyNotFoundException when the key is absent there too.
            /// </summary>
            private object FindResource(string key)
            {
                foreach (var parent in parentValues)
                {
                    // Checking IsResourcesCreated first skips parents that never built a
                    // dictionary of their own.
                    if (parent is IResourcesProvider provider && provider.IsResourcesCreated && provider.Resources.TryGetValue(key, out var value))
                    {
                        return value;
                    }
                }
                return Application.Current.Resources[key];
            }
        }
    }
}
