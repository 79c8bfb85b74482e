/*
 * Builds an attendance menu of tappable tiles fetched for the current event, and sends each tap
 * either to a QR scanner or to a delegates list. LoadDataAsync calls CreateButtons only while
 * AreButtonsCreated is false. CreateButtons sets that flag only after a fetch that returned a
 * list, so a load that was offline or failed is tried again on the next load. CreateButtons puts
 * the tile with ButtonId 4 full-width at the top, then lays out the rest two per row in MainStack,
 * with a last half-width row when one tile is left over. Each tile's tap handler calls SendPage
 * with that tile's own id and date.
 */
using ElraLix.DelegateAttendance;
using ConclaveApp.Helpers;
using Plugin.Permissions.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ConclaveApp.CommonUtilities;
using ConclaveApp.CustomRenderers;
using ElraLix.Models;
using ConclaveApp.BusinessLogic;
using ConclaveApp.Delegates.Views;
using ZXing.Net.Mobile.Forms;

namespace ElraLix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AttendancePage : ConclaveApp.Helpers.BaseContentPage
    {
        /// <summary>
        /// Set to true once the tiles were fetched, so later calls to LoadDataAsync do not rebuild
        /// them; a load that was offline, failed or threw leaves it false for a retry.
        /// </summary>
        public bool AreButtonsCreated = false;
        /// <summary>
        /// InitializeComponent must run before any load, since CreateButtons and SendPage use the
        /// named controls Indicator and MainStack.
        /// </summary>
        public AttendancePage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds the tiles only once per page instance; AreButtonsCreated blocks every later call.
        /// </summary>
        protected override async Task LoadDataAsync()
        {
            if (!AreButtonsCreated)
            {
                await CreateButtons();
            }
        }
        /// <summary>
        /// Fetches the tile list, then uses it up from the front: first the scan tile, then pairs,
        /// then a final single, so the list is empty when layout ends. Worked example: six tiles,
        /// one of them with ButtonId 4, give one full-width scan tile, two pair rows and one single
        /// row.
        /// </summary>
        private async Task CreateButtons()
        {
            try
            {
                // When offline, the code goes straight to the alert, without showing the indicator
                // or touching any tiles already on screen.
                if (GeneralMethods.IsNetworkConnected)
                {
                    Indicator.IsVisible = true;
                    List<ButtonDetail> buttons = await ApiCalls.GetAttendanceButtonDetails(CommonData.EventId, 1);
                    // MainStack is cleared only after the fetch returns, so a fetch that throws
                    // leaves any earlier tiles on screen.
                    MainStack.Children.Clear();
                    // A null list skips the scan tile, and the later null checks skip the rows
                    // too.
                    if (buttons != null && buttons.Count > 0)
                    {
                        // SingleOrDefault throws if two tiles share ButtonId 4; the catch below
                        // logs that, and the flag stays false. The scan tile always gets the QR
                        // icon and no date row, whatever its EventDate holds.
                        ButtonDetail button = buttons.SingleOrDefault(x => x.ButtonId == 4);
                        if (button != null)
                        {
                            var tapGestureRecognizer = new TapGestureRecognizer();
                            tapGestureRecognizer.Tapped += async (s, e) =>
                            {
                                // The handler captures this button, so the tap passes id 4 and
                                // SendPage opens the scanner.
                                await SendPage(button.ButtonId, button.EventDate);
                            };
                            Frame frame = new Frame
                            {
                                VerticalOptions = LayoutOptions.FillAndExpand,
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                Padding = 0
                            };
                            // If the "MainColor" resource is missing, this line throws and the
                            // build ends in the catch block.
                            frame.BackgroundColor = (Color)Application.Current.Resources["MainColor"];
                            frame.CornerRadius = 5;
                            frame.GestureRecognizers.Add(tapGestureRecognizer);
                            StorageImage img = new StorageImage()
                            {
                                HorizontalOptions = LayoutOptions.Center,
                                VerticalOptions = LayoutOptions.Center,
                                WidthRequest = 30,
                                HeightRequest = 30,
                                Source = "QR.png",
                            };

                            Label titleLabel = new Label
                            {
                                Text = button.ButtonView,
                                TextColor = Color.White,
                                HorizontalOptions = LayoutOptions.Center,
                                VerticalOptions = LayoutOptions.Center,
                                FontAttributes = FontAttributes.Bold
                            };
                            var stackLayout = new StackLayout()
                            {
                                Orientation = StackOrientation.Horizontal,
                                Spacing = 20,
                                Padding = 10,
                                HorizontalOptions = LayoutOptions.Center,
                            };
                            stackLayout.Children.Add(img);
                            stackLayout.Children.Add(titleLabel);
                            frame.Content = stackLayout;
                            // The frame is added straight to MainStack, so the scan tile spans the
                            // full width above the paired rows.
                            MainStack.Children.Add(frame);

                            // Removing the scan tile keeps the pair and single steps from drawing
                            // it a second time.
                            buttons.Remove(button);
                        }
                    }
                    // Each pass draws the first two tiles and then removes them, so the loop ends
                    // with zero or one tile left; for example, five tiles give two rows and leave
                    // one.
                    while (buttons != null && buttons.Count >= 2)
                    {
                        Grid pairRow = new Grid() { ColumnSpacing = 20 };
                        // Two equal star columns give both tiles of a pair the same width.
                        pairRow.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                        pairRow.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                        int i = 0;
                        // GetRange copies the two tiles into a new list, so removing them from
                        // buttons later does not change the loop over pair.
                        var pair = buttons.GetRange(0, 2);
                        pairRow.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                        foreach (var item in pair)
                        {
                            var tapGestureRecognizer = new TapGestureRecognizer();
                            // The foreach variable is a new one on each pass, so each tap handler
                            // keeps its own tile's id and date.
                            tapGestureRecognizer.Tapped += async (s, e) =>
                            {
                                await SendPage(item.ButtonId, item.EventDate);
                            };
                            Frame frame = new Frame
                            {
                                VerticalOptions = LayoutOptions.FillAndExpand,
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                Padding = 0
                            };
                            frame.BackgroundColor = (Color)Application.Current.Resources["MainColor"];
                            frame.CornerRadius = 5;
                            frame.GestureRecognizers.Add(tapGestureRecognizer);
                            // A tile without a date shows the QR icon and a dated tile shows the
                            // attendance icon. A date of only spaces picks the QR icon here, but
                            // it still gets the two-row layout below, which tests with
                            // IsNullOrEmpty.
                            var imgsource = string.IsNullOrWhiteSpace(item.EventDate) ? "QR.png" : "AttendanceIcon.png";
                            StorageImage img = new StorageImage()
                            {
                                HorizontalOptions = LayoutOptions.Center,
                                VerticalOptions = LayoutOptions.Center,
                                WidthRequest = 30,
                                HeightRequest = 30,
                                Source = imgsource
                            };
                            Label titleLabel = new Label
                            {
                                Text = item.ButtonView,
                                TextColor = Color.White,
                                HorizontalOptions = LayoutOptions.Center,
                                VerticalOptions = LayoutOptions.Center,
                                FontAttributes = FontAttributes.Bold
                            };
                            Label lblDate = new Label
                            {
                                Text = item.EventDate,
                                TextColor = Color.White,
                                HorizontalOptions = LayoutOptions.Center,
                                FontAttributes = FontAttributes.Bold
                            };
                            Grid grid = new Grid()
                            {
                                RowSpacing = 0,
                                Padding = 10,
                                ColumnSpacing = 0,
                                VerticalOptions = LayoutOptions.Center
                            };
                            // The fixed 40-unit first column holds the 30x30 icon; the title and
                            // the date share the star column.
                            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
                            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                            if (string.IsNullOrEmpty(item.EventDate))
                            {
                                grid.Children.Add(img, 0, 0);
                                grid.Children.Add(titleLabel, 1, 0);
                            }
                            else
                            {
                                // A second Auto row holds the date under the title, and the icon
                                // spans both rows so it stays centred beside them.
                                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                                grid.Children.Add(img, 0, 0);
                                Grid.SetRowSpan(img, 2);
                                grid.Children.Add(titleLabel, 1, 0);
                                grid.Children.Add(lblDate, 1, 1);
                            }
                            frame.Content = grid;
                            // i is 0 for the first tile and 1 for the second, which puts them in
                            // the left and right columns.
                            pairRow.Children.Add(frame, i, 0);
                            i++;
                        }
                        // The two tiles are removed at the end of each pass, after drawing, and
                        // this is what moves the loop forward.
                        buttons.RemoveRange(0, 2);
                        MainStack.Children.Add(pairRow);
                    }
                    if (buttons != null && buttons.Count == 1)
                    {
                        // The last tile goes in column 0 of a grid with two star columns, so it is
                        // as wide as a tile in a pair row and the right half stays empty.
                        var lastButton = buttons.GetRange(0, 1);
                        Grid singleRow = new Grid() { ColumnSpacing = 20 };
                        singleRow.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                        singleRow.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                        singleRow.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                        var tapGestureRecognizer = new TapGestureRecognizer();
                        // lastButton is its own one-item copy, so the handler can still read the
                        // tile after buttons is emptied below.
                        tapGestureRecognizer.Tapped += async (s, e) =>
                        {
                            await SendPage(lastButton[0].ButtonId, lastButton[0].EventDate);
                        };
                        Frame frame = new Frame
                        {
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            Padding = 0
                        };
                        frame.BackgroundColor = (Color)Application.Current.Resources["MainColor"];
                        frame.CornerRadius = 5;
                        frame.GestureRecognizers.Add(tapGestureRecognizer);
                        var imgsource = string.IsNullOrWhiteSpace(lastButton[0].EventDate) ? "QR.png" : "AttendanceIcon.png";
                        StorageImage img = new StorageImage()
                        {
                            HorizontalOptions = LayoutOptions.Center,
                            VerticalOptions = LayoutOptions.Center,
                            WidthRequest = 30,
                            HeightRequest = 30,
                            Aspect = Aspect.AspectFit,
                            Source = imgsource,
                        };
                        Label titleLabel = new Label
                        {
                            Text = lastButton[0].ButtonView,
                            TextColor = Color.White,
                            HorizontalOptions = LayoutOptions.Center,
                            VerticalOptions = LayoutOptions.Center,
                            FontAttributes = FontAttributes.Bold
                        };
                        Label lblDate = new Label
                        {
                            Text = lastButton[0].EventDate,
                            TextColor = Color.White,
                            HorizontalOptions = LayoutOptions.Center,
                            FontAttributes = FontAttributes.Bold
                        };
                        Grid grid = new Grid()
                        {
                            RowSpacing = 0,
                            Padding = 10,
                            ColumnSpacing = 0,
                            VerticalOptions = LayoutOptions.Center
                        };
                        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
                        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                        grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                        if (string.IsNullOrEmpty(lastButton[0].EventDate))
                        {
                            grid.Children.Add(img, 0, 0);
                            grid.Children.Add(titleLabel, 1, 0);
                        }
                        else
                        {
                            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                            grid.Children.Add(img, 0, 0);
                            Grid.SetRowSpan(img, 2);
                            grid.Children.Add(titleLabel, 1, 0);
                            grid.Children.Add(lblDate, 1, 1);
                        }
                        frame.Content = grid;
                        singleRow.Children.Add(frame, 0, 0);
                        MainStack.Children.Add(singleRow);
                        // This leaves buttons empty.
                        buttons.RemoveRange(0, 1);
                    }
                    // The flag becomes true whenever the fetch returned a list, even an empty one,
                    // so an event with no tiles is not fetched again on this page.
                    AreButtonsCreated = buttons != null;
                }
                else
                {
                    // AreButtonsCreated stays false, so this page tries again after the network
                    // returns.
                    await DisplayAlert("", CommonData.commonData.NetworkMessage, "Ok");
                }
            }
            catch (Exception ex)
            {
                // Errors from the fetch or the layout are only logged and the user sees no alert.
                // AreButtonsCreated is not set here, so a later load tries again.
                AppCenterMethods.TrackError(ex);
            }
            finally
            {
                // This runs on every path, including offline, where the indicator was never shown.
                Indicator.IsVisible = false;
            }
        }
        /// <summary>
        /// ButtonId 4 opens the camera scanner; any other id opens the delegates list for that
        /// tile's EventDate.
        /// </summary>
        private async Task SendPage(long ButtonId, string EventDate)
        {
            if (ButtonId == 4)
            {
                try
                {
                    Indicator.IsVisible = true;
                    // If permission is denied, the method returns at once and the finally block
                    // still hides the indicator.
                    var hasPermission = await GeneralMethods.PermissionChecker(Permission.Camera, "Permission is required for scan QR.");
                    if (!hasPermission)
                    {
                        return;
                    }
                    else
                    {
                        ZXingScannerPage scanner = new ZXingScannerPage()
                        {
                            DefaultOverlayTopText = "Scaning QR Code",
                            DefaultOverlayBottomText = "Please wait...",
                            Title = "Scan QR",
                            IsScanning = true
                        };
                        // The indicator is hidden in finally as soon as the scanner page is
                        // pushed, not after a code is read.
                        await Navigation.PushAsync(scanner);
                        // The handler navigates through BeginInvokeOnMainThread, so page changes
                        // are made on the main thread.
                        scanner.OnScanResult += (result) =>
                        {
                            // One code is handled once: a code held in view is not read again.
                            scanner.IsScanning = false;
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                try
                                {
                                    // The QR text must be an integer id. The new page is pushed on
                                    // top of the scanner page, which stays in the navigation stack
                                    // beneath it.
                                    await Navigation.PushAsync(new AttendanceDelegate(Convert.ToInt32(result.Text), 1));
                                }
                                catch (Exception)
                                {
                                    // Text that is not an integer, such as "ABC", makes
                                    // Convert.ToInt32 throw FormatException, and text beyond the
                                    // int range throws OverflowException. Either way the scanner
                                    // page is popped and the user is told the code could not be
                                    // read.
                                    await Navigation.PopAsync();
                                    AlertMessages.ShowAlert("Invalid QR!", "Unable to read QR code.");
                                }
                            });
                        };
                    }
                }
                catch (Exception ex)
                {
                    AppCenterMethods.TrackError(ex);
                }
                finally
                {
                    Indicator.IsVisible = false;
                }
            }
            else
            {
                // EventDate comes from the tapped tile and can be null or empty for tiles without
                // a date.
                await Navigation.PushAsync(new DelegateTabbedPage(true, EventDate, false) { Title = "Delegates List" });
            }

        }
    }
}
