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

        static LandingPage latest;
        DashBordData dashBordData;
        int i = 0;
        public LandingPage()
        {
            InitializeComponent();

            logout.IsVisible = LoginHelper.LogInModel != null;
            LoginHelper.LoginDetailChanged += (userdetails) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    logout.IsVisible = userdetails != null;
                });
            };
            NotificationHandler.OnNotificationOpened += (data) =>
            {
                Task.Run(() =>
                {
                    ResetNotifcationCount(data);
                });
            };
            // Every visit of Home builds a new LandingPage and the counts live in the shared
            // sections, so only the newest page counts a message (once, not once per page built).
            latest = this;
            NotificationHandler.OnNotificationReceived += (data) =>
            {
                if (latest == this)
                    Task.Run(() => IncreaseNotifcationCount(data));
            };
            OnResumeChanged += (s, e) =>
            {
                Task.Run(() =>
                {
                    ResetNotifcationCount(s, e);
                });
            };
        }

        void ResetNotifcationCount(IDictionary<string, string> Data)
        {
            var type = GeneralMethods.GetValue(Data, "Type");
            if (!string.IsNullOrEmpty(type))
            {
                if (DrawerPage.MenuPagesMapping.TryGetValue(GeneralMethods.NotificationConditions(type), out var keyValues))
                {
                    ResetNotifcationCount(keyValues);
                }
            }
        }

        void IncreaseNotifcationCount(IDictionary<string, string> Data)
        {
            var type = GeneralMethods.GetValue(Data, "Type");
            if (!string.IsNullOrEmpty(type))
            {
                if (DrawerPage.MenuPagesMapping.TryGetValue(GeneralMethods.NotificationConditions(type), out var keyValues))
                {
                    var sectionDetail = DrawerPage.GetSectionDetail(keyValues);
                    sectionDetail.NotificationCount++;
                    SetNotificationCount(sectionDetail);
                }
            }
        }

        void ResetNotifcationCount(object page, bool e)
        {
            if (!e || page == null)
                return;
            var type = page.GetType();
            ResetNotifcationCount(type);
        }

        void ResetNotifcationCount(Type type)
        {
            if (type == null)
                return;
            if (type.Equals(GetType()))
                return;
            var sectionDetail = DrawerPage.GetSectionDetail(type);
            sectionDetail.NotificationCount = 0;
            SetNotificationCount(sectionDetail);
        }

        public void SetNotificationCount(SectionDetail sectionDetail)
        {
            foreach (Layout<View> item in MainStak.Children)
            {
                if (item.Children.FirstOrDefault(x => (x.BindingContext is SectionDetail) && (x.BindingContext as SectionDetail).MenuItemType.Equals(sectionDetail.MenuItemType)) is Layout<View> label)
                {
                    SetCount(label, sectionDetail);
                    break;
                }
            }
        }

        void SetCount(Layout<View> layout, SectionDetail sectionDetail)
        {
            for (int i = 0; i < layout.Children.Count; i++)
            {
                if (layout.Children[i] is StorageImage || layout.Children[i] is Grid)
                {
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
            IsFirstTime = true;
            base.OnAppearing();
        }

        protected async override Task LoadDataAsync()
        {
            Indicator.IsVisible = true;
            try
            {
                dashBordData = await ApiCalls.GetDashBordData(CommonData.EventId);
                if (dashBordData != null)
                {
                    i = 0;
                    MainFrame.BindingContext = dashBordData;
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
            return true;
        }

        public void BindTopBannerSection()
        {
            var stackLayoutMain = new StackLayout
            {
                Padding = 10,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                Spacing = 20
            };

            var MainFrameImgLay = new Grid
            {
                VerticalOptions = LayoutOptions.Start
            };

            if (dashBordData.BandDetail == null || dashBordData.BandDetail.Count == 0)
            {
                MainFrameImgLay.IsVisible = false;
                MainFrameBack.HeightRequest = MainFrameDown.HeightRequest = MainFrame.HeightRequest = 45;

            }
            else
            {
                var orderedBanners = dashBordData.BandDetail.OrderBy(x => x.Sequence);
                var bandDetails = orderedBanners.ToList();
                for (int i = 0; i < bandDetails.Count; i++)
                {
                    MainFrameImgLay.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    var imgTopLeft = new CachedImage
                    {
                        HeightRequest = 60,
                        WidthRequest = 60,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.Fill,
                        Source = bandDetails.Find(x => x.Sequence == bandDetails[i].Sequence).BandPath,
                        Aspect = Aspect.AspectFit
                    };
                    imgTopLeft.Finish += Image_Finish;
                    MainFrameImgLay.Children.Add(imgTopLeft, i, 0);
                }

            }


            var MainFrameImg = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                ColumnSpacing = 20
            };
            MainFrameImg.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            MainFrameImg.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            MainFrameImg.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            MainFrameImg.RowDefinitions.Add(new RowDefinition
            {
                Height = 70
            });
            var img2 = new CachedImage
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Source = dashBordData.EventLogo,
                Aspect = Aspect.AspectFit
            };


            img2.Finish += Image_Finish;
            var addressStack = new StackLayout
            {
                BackgroundColor = GeneralMethods.TryConvertFromHex(dashBordData.dashBoardBandDetails.VenuebgColor, Color.White),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(5, 0, -10, 0)
            };
            var addressFrame = new Frame
            {
                BackgroundColor = GeneralMethods.TryConvertFromHex(dashBordData.dashBoardBandDetails.VenuebgColor, Color.White),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                CornerRadius = (float)dashBordData.dashBoardBandDetails.VenueCorner,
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
                Text = dashBordData.FromToDate,
                TextColor = GeneralMethods.TryConvertFromHex(dashBordData.dashBoardBandDetails.FromToDateColor, Color.White),
                FontAttributes = FontAttributes.Bold,
                FontSize = 10
            };
            var VenueDetails = new Label
            {
                Text = dashBordData.VenueDetails,
                TextColor = GeneralMethods.TryConvertFromHex(dashBordData.dashBoardBandDetails.VenueTextColor, Color.White),
                FontAttributes = FontAttributes.Bold,
                FontSize = 10
            };
            var VenueAddress = new Label
            {
                Text = dashBordData.VenueAddress,
                TextColor = GeneralMethods.TryConvertFromHex(dashBordData.dashBoardBandDetails.VenueTextColor, Color.White),
                FontAttributes = FontAttributes.Bold,
                FontSize = 10
            };
            addressLayout.Children.Add(FromToDate);
            addressLayout.Children.Add(VenueDetails);
            addressLayout.Children.Add(VenueAddress);
            addressFrame.Content = addressLayout;

            if (string.IsNullOrEmpty(dashBordData.FromToDate) || string.IsNullOrEmpty(dashBordData.VenueAddress) || string.IsNullOrEmpty(dashBordData.VenueDetails))
            {
                MainFrameImg.Children.Add(img2, 0, 0);
                Grid.SetColumnSpan(img2, 3);
            }
            else
            {
                MainFrameImg.Children.Add(img2, 0, 0);
                Grid.SetColumnSpan(img2, 2);
                MainFrameImg.Children.Add(addressStack, 2, 0);
                MainFrameImg.Children.Add(addressFrame, 2, 0);
            }
            MainFrameImg.Children.Add(img2);
            stackLayoutMain.Children.Add(MainFrameImgLay);
            stackLayoutMain.Children.Add(MainFrameImg);
            MainFrame.Content = stackLayoutMain;
        }

        private void Image_Finish(object sender, CachedImageEvents.FinishEventArgs e)
        {
            i++;
            if (i == (dashBordData.BandDetail?.Count ?? 0) + 1)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    Indicator.IsVisible = false;
                });
            }
        }

        public void BindSectionView()
        {
            var textSize = Device.RuntimePlatform == "iOS" ? 11 : 13;
            var tapGestureRecognizer = new TapGestureRecognizer();

            var sectionDetails = DrawerPage.GetSectionDetails().Where(x => x.Availablility == BindIn.Both || x.Availablility == BindIn.Home).ToList();
            if (sectionDetails != null && sectionDetails.Count > 0)
            {
                var list = sectionDetails;
                int count = list.Count;

                MainStak.Children.Clear();
                while (count >= 3)
                {
                    var listOfMenu = list.GetRange(0, 3);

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
                    StackLayout id1 = new StackLayout()
                    {
                        Orientation = StackOrientation.Vertical,
                        HorizontalOptions = LayoutOptions.Center,
                    };
                    id1.GestureRecognizers.Add(tapGestureRecognizer);
                    id1.BindingContext = listOfMenu[0];
                    StackLayout id2 = new StackLayout()
                    {
                        Orientation = StackOrientation.Vertical,
                        HorizontalOptions = LayoutOptions.Center,
                    };
                    id2.GestureRecognizers.Add(tapGestureRecognizer);
                    id2.BindingContext = listOfMenu[1];
                    StackLayout id3 = new StackLayout()
                    {
                        Orientation = StackOrientation.Vertical,
                        HorizontalOptions = LayoutOptions.Center,
                    };
                    id3.GestureRecognizers.Add(tapGestureRecognizer);
                    id3.BindingContext = listOfMenu[2];
                    id1.Children.Add(firstimage);
                    id1.Children.Add(new Label
                    {
                        TextColor = (Color)Application.Current.Resources["LandingTextColor"],
                        FontSize = textSize,
                        Text = listOfMenu[0].DisplayName.ToUpper(),
                        HorizontalTextAlignment = TextAlignment.Center,
                        HorizontalOptions = LayoutOptions.Center,
                        FontAttributes = FontAttributes.Bold,
                    });
                    id2.Children.Add(secondImage);
                    id2.Children.Add(new Label
                    {
                        TextColor = (Color)Application.Current.Resources["LandingTextColor"],
                        FontSize = textSize,
                        Text = listOfMenu[1].DisplayName.ToUpper(),
                        HorizontalTextAlignment = TextAlignment.Center,
                        HorizontalOptions = LayoutOptions.Center,
                        FontAttributes = FontAttributes.Bold,
                    });
                    id3.Children.Add(thirdImage);
                    id3.Children.Add(new Label
                    {
                        TextColor = (Color)Application.Current.Resources["LandingTextColor"],
                        FontSize = textSize,
                        Text = listOfMenu[2].DisplayName.ToUpper(),
                        HorizontalTextAlignment = TextAlignment.Center,
                        HorizontalOptions = LayoutOptions.Center,
                        FontAttributes = FontAttributes.Bold,
                    });
                    grid.Children.Add(id1, 0, 0);
                    grid.Children.Add(id2, 1, 0);
                    grid.Children.Add(id3, 2, 0);
                    MainStak.Children.Add(grid);
                    list.RemoveRange(0, 3);
                    count -= 3;
                }

                // for last remaining columns
                if (count == 2)
                {
                    var listOfMenu = list.GetRange(0, 2);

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
                    grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                    grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                    grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                    StackLayout id1 = new StackLayout()
                    {
                        Orientation = StackOrientation.Vertical,
                        HorizontalOptions = LayoutOptions.Center,
                    };
                    id1.Children.Add(firstimage);
                    id1.GestureRecognizers.Add(tapGestureRecognizer);
                    id1.BindingContext = listOfMenu[0];
                    id1.Children.Add(new Label
                    {
                        TextColor = (Color)Application.Current.Resources["LandingTextColor"],
                        FontSize = textSize,
                        Text = listOfMenu[0].DisplayName.ToUpper(),
                        HorizontalTextAlignment = TextAlignment.Center,
                        HorizontalOptions = LayoutOptions.Center,
                        FontAttributes = FontAttributes.Bold,
                    });
                    StackLayout id2 = new StackLayout()
                    {
                        Orientation = StackOrientation.Vertical,
                        HorizontalOptions = LayoutOptions.Center,
                    };
                    id2.Children.Add(secondImage);
                    id2.GestureRecognizers.Add(tapGestureRecognizer);
                    id2.BindingContext = listOfMenu[1];
                    id2.Children.Add(new Label
                    {
                        TextColor = (Color)Application.Current.Resources["LandingTextColor"],
                        FontSize = textSize,
                        Text = listOfMenu[1].DisplayName.ToUpper(),
                        HorizontalTextAlignment = TextAlignment.Center,
                        HorizontalOptions = LayoutOptions.Center,
                        FontAttributes = FontAttributes.Bold,
                    });
                    grid.Children.Add(id1, 0, 0);
                    grid.Children.Add(id2, 1, 0);
                    MainStak.Children.Add(grid);
                    list.RemoveAt(0);
                }

                // for last remaining single column
                if (count == 1)
                {
                    var listOfMenu = list.GetRange(0, 1);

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
                    grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                    grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                    grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                    StackLayout id1 = new StackLayout()
                    {
                        Orientation = StackOrientation.Vertical,
                        HorizontalOptions = LayoutOptions.Center,
                    };
                    id1.Children.Add(firstimage);
                    id1.GestureRecognizers.Add(tapGestureRecognizer);
                    id1.BindingContext = listOfMenu[0];
                    id1.Children.Add(new Label
                    {
                        TextColor = (Color)Application.Current.Resources["LandingTextColor"],
                        FontSize = textSize,
                        Text = listOfMenu[0].DisplayName.ToUpper(),
                        HorizontalTextAlignment = TextAlignment.Center,
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        FontAttributes = FontAttributes.Bold,
                    });
                    grid.Children.Add(id1, 0, 0);
                    MainStak.Children.Add(grid);
                    list.RemoveAt(0);
                }
                tapGestureRecognizer.Tapped += async (s, e) =>
                {
                    var tappedImage = (s as StackLayout).BindingContext as SectionDetail;
                    if (tappedImage != null)
                    {
                        Indicator.IsVisible = true;
                        await DrawerPage.SetDetailPageAsync(DrawerPage.GetPageAsync(new HomeMenuItem() { Id = tappedImage.MenuItemType, Title = tappedImage.DisplayName }));
                        Indicator.IsVisible = false;

                    }
                };
            }
        }


        private View GetImage(string source, int notificationCount)
        {
            var image = new StorageImage
            {
                Source = source,
                HeightRequest = 60,
                WidthRequest = 60,
                HorizontalOptions = LayoutOptions.Center
            };
            if (notificationCount <= 0)
                return image;
            // An unread count shows as a badge on the tile's corner.
            var badge = new Label { Text = notificationCount.ToString(), FontSize = 10, TextColor = Color.White, BackgroundColor = Color.Red, HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Start };
            return new Grid { HorizontalOptions = LayoutOptions.Center, Children = { image, badge } };
        }

        void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            DrawerPage.OnLogOutAction();
        }
    }
}
