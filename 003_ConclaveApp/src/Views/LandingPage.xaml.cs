/*
 * Builds the event home screen from dashboard data: a banner strip of ordered band images, an
 * event logo with an optional date and venue panel, and rows of three tappable section tiles that
 * open their pages through DrawerPage. LoadDataAsync fetches and binds the data, then calls
 * BindSectionView and BindTopBannerSection. The busy indicator stays up until every banner image
 * and the logo raise Finish. Unread counts live in the SectionDetail objects shared through
 * DrawerPage, so notification and resume events change a count there and then redraw only the
 * matching tile's image through SetNotificationCount. Tiles are found again by their SectionDetail
 * binding context, and their images by being a StorageImage or a badge Grid, which are the only
 * two shapes GetImage returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ConclaveApp.BusinessLogic;
using ConclaveApp.CommonUtilities;
using ConclaveApp.CustomRenderers;
using ConclaveApp.Helpers;
using ConclaveApp.Interfaces;
using ConclaveApp.Models;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CachedImage = FFImageLoading.Forms.CachedImage;

namespace ConclaveApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LandingPage : BaseContentPage
    {

        /// <summary>
        /// Shared across all instances and overwritten by each constructor, so only the most
        /// recently built page passes the latest == this check.
        /// </summary>
        static LandingPage latest;
        /// <summary>
        /// Result of the most recent successful load; BindTopBannerSection and Image_Finish read
        /// it, so it must be set before either runs.
        /// </summary>
        DashBordData dashboardData;
        /// <summary>
        /// Number of Finish events from banner and logo images since the last load; LoadDataAsync
        /// resets it before the images are created, so a reload counts from zero.
        /// </summary>
        int finishedImageCount = 0;
        public LandingPage()
        {
            InitializeComponent();

            // Initial state only; from here on the LoginDetailChanged handler keeps the visibility
            // in step with login changes.
            logout.IsVisible = LoginHelper.LogInModel != null;
            LoginHelper.LoginDetailChanged += (userdetails) =>
            {
                // Posted to the main thread so the view change runs there, whatever thread raises
                // the event.
                Device.BeginInvokeOnMainThread(() =>
                {
                    logout.IsVisible = userdetails != null;
                });
            };
            // Unlike the received handler, this one is not limited to the latest page: setting a
            // count to zero gives the same result however many pages do it, whereas an increment
            // would be repeated.
            NotificationHandler.OnNotificationOpened += (data) =>
            {
                // Runs off the UI thread; SetCount posts the actual view change back to the main
                // thread.
                Task.Run(() =>
                {
                    ResetNotificationCount(data);
                });
            };
            // Every visit of Home builds a new LandingPage and the counts live in the shared
            // sections, so only the newest page counts a message (once, not once per page built).
            latest = this;
            NotificationHandler.OnNotificationReceived += (data) =>
            {
                if (latest == this)
                    Task.Run(() => IncreaseNotificationCount(data));
            };
            // The sender is the page whose resume state changed and the second argument says
            // whether it resumed; both go to the (object, bool) overload.
            OnResumeChanged += (s, e) =>
            {
                Task.Run(() =>
                {
                    ResetNotificationCount(s, e);
                });
            };
        }

        /// <summary>
        /// Clears the unread count of the page a notification belongs to. The payload's Type value
        /// is turned into a menu key by GeneralMethods.NotificationConditions, and
        /// DrawerPage.MenuPagesMapping turns that key into a page type. A missing or empty Type, or
        /// a key with no mapped page, leaves every count unchanged.
        /// </summary>
        void ResetNotificationCount(IDictionary<string, string> Data)
        {
            var type = GeneralMethods.GetValue(Data, "Type");
            if (!string.IsNullOrEmpty(type))
            {
                if (DrawerPage.MenuPagesMapping.TryGetValue(GeneralMethods.NotificationConditions(type), out var pageType))
                {
                    ResetNotificationCount(pageType);
                }
            }
        }

        /// <summary>
        /// Same lookup as the reset above, but it adds one to the shared SectionDetail count and
        /// redraws that tile; for example, a tile showing 2 shows a badge of 3 after one more
        /// message of its type.
        /// </summary>
        void IncreaseNotificationCount(IDictionary<string, string> Data)
        {
            var type = GeneralMethods.GetValue(Data, "Type");
            if (!string.IsNullOrEmpty(type))
            {
                if (DrawerPage.MenuPagesMapping.TryGetValue(GeneralMethods.NotificationConditions(type), out var pageType))
                {
                    var sectionDetail = DrawerPage.GetSectionDetail(pageType);
                    sectionDetail.NotificationCount++;
                    SetNotificationCount(sectionDetail);
                }
            }
        }

        /// <summary>
        /// Only a resume (resumed true) of a known page clears anything; resumed false leaves all
        /// counts alone.
        /// </summary>
        void ResetNotificationCount(object page, bool resumed)
        {
            if (!resumed || page == null)
                return;
            ResetNotificationCount(page.GetType());
        }

        /// <summary>
        /// Common end point of the reset paths. The landing page's own type is skipped, so resuming
        /// the home screen clears no tile. Otherwise the shared count becomes zero, and the redraw
        /// drops the badge because GetImage returns a plain image for zero.
        /// </summary>
        void ResetNotificationCount(Type type)
        {
            if (type == null)
                return;
            if (type.Equals(GetType()))
                return;
            var sectionDetail = DrawerPage.GetSectionDetail(type);
            sectionDetail.NotificationCount = 0;
            SetNotificationCount(sectionDetail);
        }

        /// <summary>
        /// MainStak holds one Grid per row of tiles, and each row's children are tile StackLayouts
        /// whose BindingContext is their SectionDetail, so the tile is matched by MenuItemType
        /// rather than by position. The search stops at the first match, and a section with no tile
        /// on the home screen redraws nothing.
        /// </summary>
        public void SetNotificationCount(SectionDetail sectionDetail)
        {
            foreach (Layout<View> item in MainStak.Children)
            {
                if (item.Children.FirstOrDefault(x => (x.BindingContext is SectionDetail) && (x.BindingContext as SectionDetail).MenuItemType.Equals(sectionDetail.MenuItemType)) is Layout<View> tile)
                {
                    SetCount(tile, sectionDetail);
                    break;
                }
            }
        }

        /// <summary>
        /// Replaces the tile's first StorageImage or badge Grid, which is what GetImage produced,
        /// and leaves the label untouched; the count is read when the replacement is built.
        /// </summary>
        void SetCount(Layout<View> layout, SectionDetail sectionDetail)
        {
            for (int i = 0; i < layout.Children.Count; i++)
            {
                if (layout.Children[i] is StorageImage || layout.Children[i] is Grid)
                {
                    // Posted to the main thread because callers reach here from Task.Run. The
                    // break right after posting leaves i at the matched index, so the lambda,
                    // which captures the loop variable, still sees the right slot when it runs.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        layout.Children[i] = GetImage(sectionDetail.MenuItemImage, sectionDetail.NotificationCount);
                    });
                    break;
                }
            }
        }

        protected override void OnAppearing()
        {
            // Set on every appearance and before base.OnAppearing runs, so the base logic reads it
            // already set.
            IsFirstTime = true;
            base.OnAppearing();
        }

        protected async override Task LoadDataAsync()
        {
            // Hidden later by Image_Finish once all images are done, or right away when there is
            // no data or the load fails.
            Indicator.IsVisible = true;
            try
            {
                dashboardData = await ApiCalls.GetDashBordData(CommonData.EventId);
                if (dashboardData != null)
                {
                    // Reset before BindTopBannerSection creates the images that raise Finish, so
                    // counting restarts for this load.
                    finishedImageCount = 0;
                    MainFrame.BindingContext = dashboardData;
                    // Tiles first, then the banner, whose images start the Finish counting that
                    // hides the indicator.
                    BindSectionView();
                    BindTopBannerSection();
                }
                else
                    Indicator.IsVisible = false;
            }
            catch (Exception ex)
            {
                // No image finishes after a failed load, so the indicator is hidden here.
                Indicator.IsVisible = false;
                AppCenterMethods.TrackError(ex);
            }
        }

        protected override bool OnBackButtonPressed()
        {
            try
            {
                // DisplayAlert yields true for Yes; the continuation runs on the captured UI
                // synchronization context, so CloseApp is called from there.
                DisplayAlert("", "Do you want to close the app?", "Yes", "No").ContinueWith(t =>
                {
                    if (t.Result)
                    {
                        DependencyService.Get<ICloseMethod>().CloseApp();
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext());
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
            // Always true, so the default back navigation never runs; leaving happens only through
            // the dialog's Yes.
            return true;
        }

        public void BindTopBannerSection()
        {
            // Holds the banner strip above the logo row and becomes MainFrame's content.
            var stackLayoutMain = new StackLayout
            {
                Padding = 10,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                Spacing = 20
            };

            var bannerGrid = new Grid
            {
                VerticalOptions = LayoutOptions.Start
            };

            // With no banner images the strip is hidden and the three header frames are all set to
            // a height of 45.
            if (dashboardData.BandDetail == null || dashboardData.BandDetail.Count == 0)
            {
                bannerGrid.IsVisible = false;
                MainFrameBack.HeightRequest = MainFrameDown.HeightRequest = MainFrame.HeightRequest = 45;

            }
            else
            {
                // Ordered by Sequence so column i holds the i-th lowest sequence; for example,
                // sequences 3, 1, 2 fill the columns as 1, 2, 3.
                var bandDetails = dashboardData.BandDetail.OrderBy(x => x.Sequence).ToList();
                for (int i = 0; i < bandDetails.Count; i++)
                {
                    // One equal star column per banner image, so four images each take a quarter
                    // of the width.
                    bannerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    // Source comes from the first item whose Sequence equals item i's; when two
                    // items share a sequence, both columns show the first of them.
                    var bannerImage = new CachedImage
                    {
                        HeightRequest = 60,
                        WidthRequest = 60,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.Fill,
                        Source = bandDetails.Find(x => x.Sequence == bandDetails[i].Sequence).BandPath,
                        Aspect = Aspect.AspectFit
                    };
                    // Each banner image counts toward the finish total checked in Image_Finish.
                    bannerImage.Finish += Image_Finish;
                    bannerGrid.Children.Add(bannerImage, i, 0);
                }

            }


            // Three equal columns: the logo takes all three, or two of them with the venue panel
            // in the third.
            var logoGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                ColumnSpacing = 20
            };
            logoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            logoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            logoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            logoGrid.RowDefinitions.Add(new RowDefinition
            {
                Height = 70
            });
            var eventLogo = new CachedImage
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Source = dashboardData.EventLogo,
                Aspect = Aspect.AspectFit
            };


            // The logo is the one extra image in Image_Finish's target of band count plus one.
            eventLogo.Finish += Image_Finish;
            // Colored strip behind the rounded frame, in the same venue color with white as
            // fallback; its negative right margin pushes it 10 units past the cell's right edge.
            var addressStack = new StackLayout
            {
                BackgroundColor = GeneralMethods.TryConvertFromHex(dashboardData.dashBoardBandDetails.VenuebgColor, Color.White),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(5, 0, -10, 0)
            };
            // Corner radius comes from VenueCorner; the frame sits over the strip in the same cell
            // because it is added after it.
            var addressFrame = new Frame
            {
                BackgroundColor = GeneralMethods.TryConvertFromHex(dashboardData.dashBoardBandDetails.VenuebgColor, Color.White),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                CornerRadius = (float)dashboardData.dashBoardBandDetails.VenueCorner,
                Padding = 0,
                HasShadow = false
            };
            var addressLayout = new StackLayout
            {
                Padding = 10,
                Spacing = 0
            };
            var FromToDate = new Label
            {
                Text = dashboardData.FromToDate,
                TextColor = GeneralMethods.TryConvertFromHex(dashboardData.dashBoardBandDetails.FromToDateColor, Color.White),
                FontAttributes = FontAttributes.Bold,
                FontSize = 10
            };
            var VenueDetails = new Label
            {
                Text = dashboardData.VenueDetails,
                TextColor = GeneralMethods.TryConvertFromHex(dashboardData.dashBoardBandDetails.VenueTextColor, Color.White),
                FontAttributes = FontAttributes.Bold,
                FontSize = 10
            };
            var VenueAddress = new Label
            {
                Text = dashboardData.VenueAddress,
                TextColor = GeneralMethods.TryConvertFromHex(dashboardData.dashBoardBandDetails.VenueTextColor, Color.White),
                FontAttributes = FontAttributes.Bold,
                FontSize = 10
            };
            addressLayout.Children.Add(FromToDate);
            addressLayout.Children.Add(VenueDetails);
            addressLayout.Children.Add(VenueAddress);
            addressFrame.Content = addressLayout;

            // The venue panel appears only when the date, details and address are all non-empty;
            // any one missing gives the logo the full width.
            if (string.IsNullOrEmpty(dashboardData.FromToDate) || string.IsNullOrEmpty(dashboardData.VenueAddress) || string.IsNullOrEmpty(dashboardData.VenueDetails))
            {
                logoGrid.Children.Add(eventLogo, 0, 0);
                Grid.SetColumnSpan(eventLogo, 3);
            }
            else
            {
                logoGrid.Children.Add(eventLogo, 0, 0);
                Grid.SetColumnSpan(eventLogo, 2);
                // Strip and frame both go into column 2, the third column; the frame, added later,
                // is drawn over the strip.
                logoGrid.Children.Add(addressStack, 2, 0);
                logoGrid.Children.Add(addressFrame, 2, 0);
            }
            logoGrid.Children.Add(eventLogo);
            stackLayoutMain.Children.Add(bannerGrid);
            stackLayoutMain.Children.Add(logoGrid);
            // Replaces MainFrame's content, so building again after a reload does not stack a
            // second header.
            MainFrame.Content = stackLayoutMain;
        }

        /// <summary>
        /// Counts Finish events from the banner images and the logo. The target is the band count
        /// plus one, with a null list counted as zero, so 3 band images need 4 finishes and no
        /// bands needs only the logo's. The indicator is hidden on the main thread when the count
        /// equals the target exactly.
        /// </summary>
        private void Image_Finish(object sender, CachedImageEvents.FinishEventArgs e)
        {
            finishedImageCount++;
            if (finishedImageCount == (dashboardData.BandDetail?.Count ?? 0) + 1)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    Indicator.IsVisible = false;
                });
            }
        }

        public void BindSectionView()
        {
            var textSize = Device.RuntimePlatform == Device.iOS ? 11 : 13;
            // One recognizer serves every tile; its handler tells tiles apart by the sender's
            // BindingContext, which is why each tile gets its SectionDetail as context.
            var tapGestureRecognizer = new TapGestureRecognizer();

            // Only sections available on Home or on Both get a tile; ToList makes a new list, so
            // the RemoveRange and RemoveAt calls below do not change the source DrawerPage
            // returned.
            var sectionDetails = DrawerPage.GetSectionDetails().Where(x => x.Availablility == BindIn.Both || x.Availablility == BindIn.Home).ToList();
            if (sectionDetails != null && sectionDetails.Count > 0)
            {
                int count = sectionDetails.Count;

                // Cleared before rows are added, so a reload replaces the tiles instead of
                // appending to them.
                MainStak.Children.Clear();
                // Takes three sections per row from the front of the list; for example, 8 sections
                // give two full rows and leave count at 2, while 7 leave 1.
                while (count >= 3)
                {
                    var listOfMenu = sectionDetails.GetRange(0, 3);

                    var firstimage = GetImage(listOfMenu[0].MenuItemImage, listOfMenu[0].NotificationCount);
                    var secondImage = GetImage(listOfMenu[1].MenuItemImage, listOfMenu[1].NotificationCount);
                    var thirdImage = GetImage(listOfMenu[2].MenuItemImage, listOfMenu[2].NotificationCount);
                    var grid = new Grid
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        ColumnSpacing = 5,
                    };
                    grid.RowDefinitions.Add(new RowDefinition()
                    {
                        Height = new GridLength(1, GridUnitType.Star)
                    });
                    grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                    grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                    grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                    StackLayout firstTile = new StackLayout()
                    {
                        Orientation = StackOrientation.Vertical,
                        HorizontalOptions = LayoutOptions.Center,
                    };
                    firstTile.GestureRecognizers.Add(tapGestureRecognizer);
                    firstTile.BindingContext = listOfMenu[0];
                    StackLayout secondTile = new StackLayout()
                    {
                        Orientation = StackOrientation.Vertical,
                        HorizontalOptions = LayoutOptions.Center,
                    };
                    secondTile.GestureRecognizers.Add(tapGestureRecognizer);
                    secondTile.BindingContext = listOfMenu[1];
                    StackLayout thirdTile = new StackLayout()
                    {
                        Orientation = StackOrientation.Vertical,
                        HorizontalOptions = LayoutOptions.Center,
                    };
                    thirdTile.GestureRecognizers.Add(tapGestureRecognizer);
                    thirdTile.BindingContext = listOfMenu[2];
                    firstTile.Children.Add(firstimage);
                    firstTile.Children.Add(new Label
                    {
                        TextColor = (Color)Application.Current.Resources["LandingTextColor"],
                        FontSize = textSize,
                        Text = listOfMenu[0].DisplayName.ToUpper(),
                        HorizontalTextAlignment = TextAlignment.Center,
                        HorizontalOptions = LayoutOptions.Center,
                        FontAttributes = FontAttributes.Bold,
                    });
                    secondTile.Children.Add(secondImage);
                    secondTile.Children.Add(new Label
                    {
                        TextColor = (Color)Application.Current.Resources["LandingTextColor"],
                        FontSize = textSize,
                        Text = listOfMenu[1].DisplayName.ToUpper(),
                        HorizontalTextAlignment = TextAlignment.Center,
                        HorizontalOptions = LayoutOptions.Center,
                        FontAttributes = FontAttributes.Bold,
                    });
                    thirdTile.Children.Add(thirdImage);
                    thirdTile.Children.Add(new Label
                    {
                        TextColor = (Color)Application.Current.Resources["LandingTextColor"],
                        FontSize = textSize,
                        Text = listOfMenu[2].DisplayName.ToUpper(),
                        HorizontalTextAlignment = TextAlignment.Center,
                        HorizontalOptions = LayoutOptions.Center,
                        FontAttributes = FontAttributes.Bold,
                    });
                    grid.Children.Add(firstTile, 0, 0);
                    grid.Children.Add(secondTile, 1, 0);
                    grid.Children.Add(thirdTile, 2, 0);
                    // Each row is a Grid, the Layout<View> that SetNotificationCount walks when
                    // looking for a tile.
                    MainStak.Children.Add(grid);
                    // Dropping the used three keeps the next row's items at index 0.
                    sectionDetails.RemoveRange(0, 3);
                    count -= 3;
                }

                // for last remaining columns
                if (count == 2)
                {
                    var listOfMenu = sectionDetails.GetRange(0, 2);

                    var firstimage = GetImage(listOfMenu[0].MenuItemImage, listOfMenu[0].NotificationCount);
                    var secondImage = GetImage(listOfMenu[1].MenuItemImage, listOfMenu[1].NotificationCount);

                    var grid = new Grid
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        ColumnSpacing = 5,
                    };
                    grid.RowDefinitions.Add(new RowDefinition()
                    {
                        Height = new GridLength(1, GridUnitType.Star)
                    });
                    // A two-tile row still has three columns, so its tiles keep the width of those
                    // in full rows and the third column stays empty.
                    grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                    grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                    grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                    StackLayout firstTile = new StackLayout()
                    {
                        Orientation = StackOrientation.Vertical,
                        HorizontalOptions = LayoutOptions.Center,
                    };
                    firstTile.Children.Add(firstimage);
                    firstTile.GestureRecognizers.Add(tapGestureRecognizer);
                    firstTile.BindingContext = listOfMenu[0];
                    firstTile.Children.Add(new Label
                    {
                        TextColor = (Color)Application.Current.Resources["LandingTextColor"],
                        FontSize = textSize,
                        Text = listOfMenu[0].DisplayName.ToUpper(),
                        HorizontalTextAlignment = TextAlignment.Center,
                        HorizontalOptions = LayoutOptions.Center,
                        FontAttributes = FontAttributes.Bold,
                    });
                    StackLayout secondTile = new StackLayout()
                    {
                        Orientation = StackOrientation.Vertical,
                        HorizontalOptions = LayoutOptions.Center,
                    };
                    secondTile.Children.Add(secondImage);
                    secondTile.GestureRecognizers.Add(tapGestureRecognizer);
                    secondTile.BindingContext = listOfMenu[1];
                    secondTile.Children.Add(new Label
                    {
                        TextColor = (Color)Application.Current.Resources["LandingTextColor"],
                        FontSize = textSize,
                        Text = listOfMenu[1].DisplayName.ToUpper(),
                        HorizontalTextAlignment = TextAlignment.Center,
                        HorizontalOptions = LayoutOptions.Center,
                        FontAttributes = FontAttributes.Bold,
                    });
                    grid.Children.Add(firstTile, 0, 0);
                    grid.Children.Add(secondTile, 1, 0);
                    MainStak.Children.Add(grid);
                    sectionDetails.RemoveAt(0);
                }

                // for last remaining single column
                if (count == 1)
                {
                    var listOfMenu = sectionDetails.GetRange(0, 1);

                    var firstimage = GetImage(listOfMenu[0].MenuItemImage, listOfMenu[0].NotificationCount);
                    var grid = new Grid
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                    };
                    grid.RowDefinitions.Add(new RowDefinition()
                    {
                        Height = new GridLength(1, GridUnitType.Star)
                    });
                    // Three columns here too, so the lone tile sits in the first column at the
                    // same width as tiles in full rows.
                    grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                    grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                    grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                    StackLayout firstTile = new StackLayout()
                    {
                        Orientation = StackOrientation.Vertical,
                        HorizontalOptions = LayoutOptions.Center,
                    };
                    firstTile.Children.Add(firstimage);
                    firstTile.GestureRecognizers.Add(tapGestureRecognizer);
                    firstTile.BindingContext = listOfMenu[0];
                    firstTile.Children.Add(new Label
                    {
                        TextColor = (Color)Application.Current.Resources["LandingTextColor"],
                        FontSize = textSize,
                        Text = listOfMenu[0].DisplayName.ToUpper(),
                        HorizontalTextAlignment = TextAlignment.Center,
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        FontAttributes = FontAttributes.Bold,
                    });
                    grid.Children.Add(firstTile, 0, 0);
                    MainStak.Children.Add(grid);
                    sectionDetails.RemoveAt(0);
                }
                // Attached once after all tiles exist; it works for every tile because they share
                // this recognizer. Each BindSectionView call makes a new recognizer, so a reload
                // does not add handlers to an existing one.
                tapGestureRecognizer.Tapped += async (s, e) =>
                {
                    // The sender is the tapped tile StackLayout; a tile without a SectionDetail
                    // context does nothing.
                    var tappedSection = (s as StackLayout).BindingContext as SectionDetail;
                    if (tappedSection != null)
                    {
                        Indicator.IsVisible = true;
                        // Builds a HomeMenuItem from the section's type and name and lets
                        // DrawerPage resolve and show the page; the indicator stays up until that
                        // await ends.
                        await DrawerPage.SetDetailPageAsync(DrawerPage.GetPageAsync(new HomeMenuItem() { Id = tappedSection.MenuItemType, Title = tappedSection.DisplayName }));
                        Indicator.IsVisible = false;

                    }
                };
            }
        }


        /// <summary>
        /// Returns the bare 60 by 60 StorageImage when nothing is unread, or otherwise a Grid
        /// holding the image with a count label over it; SetCount relies on these two types to find
        /// the image slot in a tile. For example, 0 gives the bare image and 5 gives a Grid with a
        /// badge reading 5.
        /// </summary>
        private View GetImage(string source, int notificationCount)
        {
            var image = new StorageImage
            {
                Source = source,
                HeightRequest = 60,
                WidthRequest = 60,
                HorizontalOptions = LayoutOptions.Center
            };
            // Zero and negative counts both show no badge.
            if (notificationCount <= 0)
                return image;
            // An unread count shows as a badge on the tile's corner.
            var badge = new Label { Text = notificationCount.ToString(), FontSize = 10, TextColor = Color.White, BackgroundColor = Color.Red, HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Start };
            return new Grid { HorizontalOptions = LayoutOptions.Center, Children = { image, badge } };
        }

        /// <summary>
        /// Tap handler with the (sender, EventArgs) signature; all of the logout work is left to
        /// DrawerPage.OnLogOutAction.
        /// </summary>
        void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            DrawerPage.OnLogOutAction();
        }
    }
}
