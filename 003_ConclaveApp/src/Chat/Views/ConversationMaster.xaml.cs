/*
 * Shows the conversation list as a paged, pull-to-refresh list, and lets the user open a
 * conversation or long-press rows to pin, unpin, mute or unmute several at once. Pages come from
 * ApiCalls.GetConversationMasterModels through LoadData and AddOrInsertInCollection, which
 * renumber each row's Index so that MainList_ItemAppearing can fetch the next page when the last
 * row shows. Work started through TaskAdder keeps Busy true until every tracked task ends. Busy
 * drives the refresh spinner on Android or an overlay indicator on iOS. A hidden navigation bar
 * marks selection mode: taps then toggle rows into four selection lists, whose contents decide
 * which pin and mute actions are offered, and ClearSelection leaves the mode. Message
 * notifications, subscribed between OnAppearing and OnDisappearing, update a row in place and move
 * it up, or reload the list when the contact is not present.
 */
using ConclaveApp.Chat.Models;
using ConclaveApp.CustomRenderers;
using ConclaveApp.Helpers;
using ConclaveApp.Views;
using Plugin.SimpleAudioPlayer;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ConclaveApp.Chat.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConversationMaster : BaseContentPage
    {
        /// <summary>
        /// Where LoadData puts a fetched page: Top inserts it ahead of the existing rows, Bottom
        /// appends it.
        /// </summary>
        public enum DirectionEnum
        {
            Top,
            Bottom,
        }

        /// <summary>
        /// The mute action offered for the current selection; NoAction is used when the selection
        /// mixes muted and unmuted rows.
        /// </summary>
        private enum MuteStatus
        {
            Mute,
            UnMute,
            NoAction,
        }

        /// <summary>
        /// The pin action offered for the current selection; NoAction is used when the selection
        /// mixes pinned and unpinned rows.
        /// </summary>
        private enum PinStatus
        {
            Pin,
            Unpin,
            NoAction,
        }

        readonly System.Collections.ObjectModel.ObservableCollection<ConversationMasterModel> Items;
        /// <summary>
        /// Tasks registered through TaskAdder that have not finished yet; Busy stays true while
        /// this list is non-empty.
        /// </summary>
        private readonly List<Task> CurrentTask;
        /// <summary>
        /// The next page number to request; LoadData reads it and then increments it, and
        /// RefreshData sets it back to 1.
        /// </summary>
        private int PageIndex = 1;
        private bool _Busy = false;
        /// <summary>
        /// Allows scroll-triggered paging; RefreshData sets it and entering selection mode by long
        /// press clears it, so no pages load while rows are selected.
        /// </summary>
        private bool LoadingRequired;
        private System.Collections.ObjectModel.ObservableCollection<ConversationMasterModel> SearchResults { get; }
        private MuteStatus _MuteStatus;
        private PinStatus _PinStatus;
        public Command ItemSelectedCommand { get; }
        public Command HoldSelectedCommand { get; }
        /// <summary>
        /// Each selected row sits in exactly one of the two pin lists and in exactly one of the two
        /// mute lists, chosen by its IsPin and IsMute when it was selected.
        /// </summary>
        List<ConversationMasterModel> SelectedUnMuteConversations;
        List<ConversationMasterModel> SelectedMuteConversations;
        List<ConversationMasterModel> SelectedUnPinConversations;
        List<ConversationMasterModel> SelectedPinConversations;

        public ConversationMaster()
        {
            InitializeComponent();
            CurrentTask = new List<Task>();
            Items = new System.Collections.ObjectModel.ObservableCollection<ConversationMasterModel>();
            SearchResults = new System.Collections.ObjectModel.ObservableCollection<ConversationMasterModel>();
            // Pull-to-refresh discards the loaded pages and starts again from page 1.
            MainList.RefreshCommand = new Command(() =>
            {
                RefreshData();
            });
            ItemSelectedCommand = new Command(ItemSelectedAction);
            HoldSelectedCommand = new Command(HoldSelectedAction);
            SelectedPinConversations = new List<ConversationMasterModel>();
            SelectedUnPinConversations = new List<ConversationMasterModel>();
            SelectedMuteConversations = new List<ConversationMasterModel>();
            SelectedUnMuteConversations = new List<ConversationMasterModel>();
            Command SettingCommand = new Command(() =>
            {
                _ = Navigation.PushAsync(new ChatSettings() { });
            });
            Command AddGroupCommand = new Command(() =>
            {
                CreateGroup();
            });
            // On iOS an overlay indicator bound to Busy shows progress, and ItemsSource stays
            // unset until AddOrInsertInCollection appends the first rows into an empty Items.
            if (Device.RuntimePlatform == Device.iOS)
            {
                CustomActivityIndicator _ActivityIndicator = new CustomActivityIndicator();
                _ActivityIndicator.SetBinding(CustomActivityIndicator.IsVisibleProperty, "Busy");
                MainGrid.Children.Add(_ActivityIndicator);
                Grid.SetRowSpan(_ActivityIndicator, 3);
            }
            else
            {
                // On Android the list's own refresh spinner follows Busy, and Items is bound at
                // once.
                MainList.SetBinding(ListView.IsRefreshingProperty, "Busy");
                MainList.ItemsSource = Items;
            }
            ToolbarItems.Add(new ToolbarItem { Text = "Settings", Order = ToolbarItemOrder.Primary, Command = SettingCommand, Icon = "SettingsWhite.png" });
            ToolbarItems.Add(new ToolbarItem { Text = "New group", Order = ToolbarItemOrder.Secondary, Command = AddGroupCommand });
            // Bindings such as Busy, MuteText, PinText and SelectedCount resolve against this
            // page.
            BindingContext = this;
        }
        /// <summary>
        /// Tracks a task so that Busy stays true until all tracked tasks end; for example, with two
        /// tasks added, the first one finishing leaves one in the list and Busy stays true.
        /// </summary>
        void TaskAdder(Task task)
        {
            if (task == null) { return; }
            Busy = true;
            CurrentTask.Add(task);
            // The continuation runs off the UI thread, so Busy is reset through the main thread
            // once the last tracked task has been removed.
            task.ContinueWith((_) =>
            {
                CurrentTask.Remove(task);
                if (CurrentTask.Count > 0) { return; }
                Device.BeginInvokeOnMainThread(() =>
                {
                    Busy = false;
                });
            });
        }
        /// <summary>
        /// Shows or hides the mute-duration popup, first loading the duration options if the list
        /// is empty. The options are cached in MuteForDetail.MuteForDetailList, so later openings
        /// reuse them without a request.
        /// </summary>
        private void FillMutePopVisible()
        {
            if (MuteList.ItemsSource == null)
            {
                if (MuteForDetail.MuteForDetailList == null)
                {
                    var task = ApiCalls.MuteForDetail();
                    TaskAdder(task);
                    // Scheduled on the current synchronization context so that the list and the
                    // popup are updated on the UI thread; an empty or missing result leaves the
                    // popup hidden.
                    task.ContinueWith((t) =>
                    {
                        if (t.Result == null || t.Result.MuteForDetail == null || t.Result.MuteForDetail.Count < 1) { return; }
                        MuteForDetail.MuteForDetailList = t.Result.MuteForDetail;
                        // The first option starts selected, so GetMuteTime finds a selected entry
                        // even if the user picks nothing.
                        t.Result.MuteForDetail[0].IsSelected = true;
                        MuteList.ItemsSource = t.Result.MuteForDetail;
                        GeneralMethods.HideOrShowTheView(MutePopup);
                    }, TaskScheduler.FromCurrentSynchronizationContext());

                }
                else
                {
                    MuteList.ItemsSource = MuteForDetail.MuteForDetailList;
                    GeneralMethods.HideOrShowTheView(MutePopup);
                }
            }
            else
            {
                GeneralMethods.HideOrShowTheView(MutePopup);
            }


        }
        /// <summary>
        /// Opens the tapped conversation outside selection mode, passing the row's contact, group
        /// and mute details to ConversationPage.
        /// </summary>
        private async void MainList_ItemSelected(ListView sender, object SelectedItem)
        {
            ConversationMasterModel item = SelectedItem as ConversationMasterModel;
            if (item == null) { return; }
            await Navigation.PushAsync(new ConversationPage(item.ContactName, item.Profile, item.ContactId, item.IsGroup, item.IsMute, null));
            // Clearing the selection after the push lets the same row be tapped again later.
            sender.SelectedItem = null;
        }

        /// <summary>
        /// Raises a change for Busy so that the bound indicator or spinner follows it; on Android
        /// it also sets IsRefreshing directly.
        /// </summary>
        public bool Busy
        {
            get { return _Busy; }
            set
            {
                _Busy = value;
                if (Device.RuntimePlatform == Device.Android)
                {
                    MainList.IsRefreshing = value;
                }
                OnPropertyChanged("Busy");
            }
        }
        /// <summary>
        /// Restarts paging: allows scroll loading again, resets to page 1, empties Items and loads
        /// the first page as a tracked task.
        /// </summary>
        private void RefreshData()
        {
            LoadingRequired = true;
            PageIndex = 1;
            Items.Clear();
            TaskAdder(LoadData(DirectionEnum.Top));
            // The iOS pull spinner is stopped at once because progress there is shown by the
            // overlay indicator bound to Busy.
            if (Device.RuntimePlatform == Device.iOS)
            {
                MainList.IsRefreshing = false;
            }
        }
        /// <summary>
        /// Loads one page into Items, or into SearchResults when SearchText is given. PageIndex
        /// is read and then incremented, so each call asks for the next page; RefreshData resets it
        /// to 1.
        /// </summary>
        public async Task LoadData(DirectionEnum Direction = DirectionEnum.Bottom, string SearchText = null)
        {
            try
            {
                // SearchText only chooses the target collection; the page request itself takes
                // just the page number.
                var target = string.IsNullOrEmpty(SearchText) ? Items : SearchResults;
                // The page number is taken before the await, so two overlapping calls ask for
                // different pages.
                var request = ApiCalls.GetConversationMasterModels(PageIndex++);
                Busy = true;
                var result = await request;
                Busy = false;
                if (Direction == DirectionEnum.Top)
                {
                    AddOrInsertInCollection(target, result, true, false);
                }
                else
                {
                    AddOrInsertInCollection(target, result, false);
                }
                // The empty-state image and text depend on Items, whichever collection received
                // the page.
                GeneralMethods.ApplyNoRecord(Items, MainList, "NoRecord.png", "Chat not started yet.");
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
        }
        /// <summary>
        /// Merges a page into collection. With IsInsert and a non-empty list, the page goes to the
        /// top in its own order: [a, b] into [x] gives [a, b, x]. An empty list always appends.
        /// </summary>
        void AddOrInsertInCollection(System.Collections.ObjectModel.ObservableCollection<ConversationMasterModel> collection, List<ConversationMasterModel> result, bool IsInsert, bool FromPostAdd = false)
        {
            try
            {
                // A null or empty page changes nothing, including the Index values.
                if (result == null || result.Count < 1) { return; }
                if (IsInsert && collection.Any())
                {
                    int index = 0;
                    foreach (var item in result)
                    {
                        collection.Insert(index++, item);
                    }
                    // FromPostAdd also scrolls the list back to the new first row without
                    // animation.
                    if (FromPostAdd && collection.Any())
                    {
                        MainList.ScrollTo(collection.FirstOrDefault(), ScrollToPosition.Start, false);
                    }
                }
                else
                {
                    var Empty = !collection.Any();
                    foreach (var item in result)
                    {
                        collection.Add(item);
                    }
                    // On iOS Items is bound here, the first time rows are appended into an empty
                    // collection, matching the constructor, which leaves iOS unbound.
                    if (Device.RuntimePlatform == Device.iOS && Empty)
                    {
                        MainList.ItemsSource = Items;
                    }
                }
                // Renumbering after every merge keeps Index equal to the row position, which
                // MainList_ItemAppearing compares with the last position to decide when to page.
                for (var i = 0; i < collection.Count; i++)
                {
                    collection[i].Index = i;
                }
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
        }
        /// <summary>
        /// Loads the next page when the row at the last position in Items appears, if nothing is
        /// busy and paging is allowed. For example, with 20 rows, row Index 19 appearing starts
        /// page PageIndex.
        /// </summary>
        private void MainList_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            if (Busy == false && LoadingRequired)
            {
                int LastIndex = Items.Count - 1;
                if (((ConversationMasterModel)e.Item).Index == LastIndex)
                {
                    _ = LoadData();
                }
            }
        }

        private async void GoToContactList(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new ContactListPage("Contacts", "", "", "", null));
        }
        /// <summary>
        /// Subscriptions made here are undone in OnDisappearing, so notifications and scroll paging
        /// only act while the page is shown; pending system notifications are cleared on each
        /// appearance.
        /// </summary>
        protected override void OnAppearing()
        {
            IsFirstTime = true;
            base.OnAppearing();
            // The callback has no sender; a null payload leads to a full reload in
            // App_NotificationReceived.
            MessagingCenter.Subscribe<MessageNotificationArgs>(this, "MessageReceived", (item) =>
            {
                App_NotificationReceived(null, item);
            });
            MainList.ItemAppearing += MainList_ItemAppearing;
            NotificationHandler.ClearAllNotifications();
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<MessageNotificationArgs>(this, "MessageReceived");
            MainList.ItemAppearing -= MainList_ItemAppearing;
        }
        private void App_NotificationReceived(object sender, MessageNotificationArgs e)
        {
            try
            {
                // Without notification details there is no row to update, so the whole list is
                // reloaded on the main thread.
                if (e == null)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        RefreshData();
                    });
                }
                else
                {
                    ReplaceMessageWithNewOne(e);
                }
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
        }

        /// <summary>
        /// Finds the first row for the notified contact, updates its last message and unread count,
        /// and moves it to the top of its group. A contact not in the list triggers a full reload
        /// instead.
        /// </summary>
        private void ReplaceMessageWithNewOne(MessageNotificationArgs args)
        {
            int index = -1;
            ConversationMasterModel conversation = null;
            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i].ContactId == args.ContactID)
                {
                    conversation = Items[i];
                    index = i;
                    break;
                }
            }
            if (conversation == null)
            {
                RefreshData();
                return;
            }

            // The change notifications cover the properties computed from the message and the
            // pending count, so the row's text, badge and styling redraw.
            conversation.LastMessage = args.Message.Message;
            conversation.PendingMessage++;
            conversation.OnPropertyChanged("LastMessage");
            conversation.OnPropertyChanged("PendingMessage");
            conversation.OnPropertyChanged("GetFontAttributes");
            conversation.OnPropertyChanged("GetColor");
            conversation.OnPropertyChanged("PendingMessageVisible");
            conversation.OnPropertyChanged("BadgeWidth");
            // The row is removed before the insert position is computed, so the scan below only
            // sees the other rows.
            Items.RemoveAt(index);
            // With every other row pinned, an unpinned one goes after them.
            int GeneralIndex = conversation.IsPin ? 0 : Items.Count;
            // An unpinned row goes to the first unpinned position, right after the pinned block;
            // with rows [P1, P2, U1] it is inserted at index 2. A pinned row goes to index 0.
            if (!conversation.IsPin)
            {
                for (var i = 0; i < Items.Count; i++)
                {
                    if (Items[i].IsPin == false)
                    {
                        GeneralIndex = i;
                        break;
                    }
                }
            }
            Items.Insert(GeneralIndex, conversation);
        }

        /// <summary>
        /// Image name for the mute toolbar button, chosen by CurrentMuteStatus; NoAction gives
        /// null.
        /// </summary>
        public string MuteText
        {
            get
            {
                switch (CurrentMuteStatus)
                {
                    case MuteStatus.Mute:
                        return "soundUnmuteWhite.png";
                    case MuteStatus.UnMute:
                        return "soundWhite.png";
                    default:
                        return null;
                }
            }
        }
        /// <summary>
        /// Image name for the pin toolbar button, chosen by CurrentPinStatus; NoAction gives null.
        /// </summary>
        public string PinText
        {
            get
            {
                switch (CurrentPinStatus)
                {
                    case PinStatus.Pin:
                        return "Pin.png";
                    case PinStatus.Unpin:
                        return "Unpin.png";
                    default:
                        return null;
                }
            }
        }
        private MuteStatus CurrentMuteStatus
        {
            get { return _MuteStatus; }
            set
            {
                _MuteStatus = value;
                OnPropertyChanged("MuteText");
            }
        }

        private PinStatus CurrentPinStatus
        {
            get { return _PinStatus; }
            set
            {
                _PinStatus = value;
                OnPropertyChanged("CurrentPinStatus");
                OnPropertyChanged("PinText");
                // Selection-mode visibility is refreshed here because every change of the
                // selection sets CurrentPinStatus.
                OnPropertyChanged("AlternateNavigationVisible");
            }
        }
        public bool AlternateNavigationVisible
        {
            get
            {
                return SelectedCount > 0;
            }
        }
        /// <summary>
        /// Number of selected rows; the two pin lists together hold each selected row once, while
        /// the mute lists hold the same rows again.
        /// </summary>
        public int SelectedCount
        {
            get
            {
                return SelectedUnPinConversations.Count + SelectedPinConversations.Count;
            }
        }
        /// <summary>
        /// Toggles a row in or out of the selection and recomputes the offered actions, entering
        /// selection mode by hiding the navigation bar and disabling pull-to-refresh.
        /// </summary>
        void OnHoldItemSelected(ConversationMasterModel e)
        {
            NavigationPage.SetHasNavigationBar(this, false);
            MainList.IsPullToRefreshEnabled = false;
            // The lists are picked from the row's current IsPin and IsMute, so removing a row
            // relies on those flags being unchanged since it was added.
            List<ConversationMasterModel> PinType, MuteType;
            if (e.IsPin)
            {
                PinType = SelectedPinConversations;
            }
            else
            {
                PinType = SelectedUnPinConversations;
            }
            if (e.IsMute)
            {
                MuteType = SelectedMuteConversations;
            }
            else
            {
                MuteType = SelectedUnMuteConversations;
            }

            if (e.IsSelected)
            {
                PinType.Remove(e);
                MuteType.Remove(e);
            }
            else
            {
                PinType.Add(e);
                MuteType.Add(e);
            }
            e.IsSelected = !e.IsSelected;
            bool PinnedSelectionExists = SelectedPinConversations.Any();
            bool UnpinnedSelectionExists = SelectedUnPinConversations.Any();

            bool MuteSelectionExists = SelectedMuteConversations.Any();
            bool MuteUnSelectionExists = SelectedUnMuteConversations.Any();

            // Deselecting the last row leaves selection mode entirely.
            if (!PinnedSelectionExists && !UnpinnedSelectionExists && !MuteSelectionExists && !MuteUnSelectionExists)
            {
                ClearSelection();
                return;
            }
            // Only pinned rows selected offers Unpin, only unpinned rows offers Pin, and a mix
            // offers nothing.
            if (PinnedSelectionExists && UnpinnedSelectionExists)
            {
                CurrentPinStatus = PinStatus.NoAction;
            }
            else if (PinnedSelectionExists)
            {
                CurrentPinStatus = PinStatus.Unpin;
            }
            else
            {
                CurrentPinStatus = PinStatus.Pin;
            }
            // Only muted rows selected offers UnMute, only unmuted rows offers Mute, and a mix
            // offers nothing.
            if (MuteSelectionExists && MuteUnSelectionExists)
            {
                CurrentMuteStatus = MuteStatus.NoAction;
            }
            else if (MuteSelectionExists)
            {
                CurrentMuteStatus = MuteStatus.UnMute;
            }
            else
            {
                CurrentMuteStatus = MuteStatus.Mute;
            }
            OnPropertyChanged("SelectedCount");
        }
        /// <summary>
        /// In selection mode the back button leaves the mode and reports the press as handled
        /// instead of navigating back.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (NavigationPage.GetHasNavigationBar(this))
            {
                return base.OnBackButtonPressed();
            }
            return ClearSelection();
        }
        /// <summary>
        /// Leaves selection mode: clears IsSelected on every selected row, empties all four lists,
        /// resets both statuses and restores the navigation bar, pull-to-refresh and the iOS
        /// margin. Returns true in both branches, which OnBackButtonPressed passes on as handled.
        /// </summary>
        bool ClearSelection()
        {
            // A visible navigation bar means selection mode is not active, so there is nothing to
            // clear.
            if (NavigationPage.GetHasNavigationBar(this))
            {
                return true;
            }
            SelectedPinConversations.ForEach(x => { x.IsSelected = false; });
            SelectedPinConversations.Clear();
            SelectedUnPinConversations.ForEach(x => { x.IsSelected = false; });
            SelectedUnPinConversations.Clear();
            CurrentPinStatus = PinStatus.NoAction;

            SelectedMuteConversations.ForEach(x => { x.IsSelected = false; });
            SelectedMuteConversations.Clear();
            SelectedUnMuteConversations.ForEach(x => { x.IsSelected = false; });
            SelectedUnMuteConversations.Clear();
            CurrentMuteStatus = MuteStatus.NoAction;
            if (Device.RuntimePlatform == Device.iOS)
            {
                MainGrid.Margin = new Thickness(0, 0, 0, 0);
            }
            NavigationPage.SetHasNavigationBar(this, true);
            MainList.IsPullToRefreshEnabled = true;
            return true;
        }

        /// <summary>
        /// In selection mode a tap toggles the row; otherwise it opens the conversation.
        /// </summary>
        private Action<object> ItemSelectedAction
        {
            get
            {
                return (item) =>
                {
                    if (!NavigationPage.GetHasNavigationBar(this))
                    {
                        if (!(item is ConversationMasterModel e)) { return; }
                        OnHoldItemSelected(e);
                    }
                    else
                    {
                        MainList_ItemSelected(MainList, item);

                    }
                };
            }
        }

        /// <summary>
        /// A long press starts or extends the selection and turns off scroll paging until the next
        /// RefreshData.
        /// </summary>
        private Action<object> HoldSelectedAction
        {
            get
            {
                return (item) =>
                {
                    if (!(item is ConversationMasterModel e)) { return; }
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        // The top margin on iOS keeps the list clear of the area the navigation
                        // bar covered, and ClearSelection sets it back to zero.
                        MainGrid.Margin = new Thickness(0, 20, 0, 0);
                    }
                    OnHoldItemSelected(e);
                    LoadingRequired = false;
                };
            }
        }

        private void BackArrowClicked(object sender, EventArgs e)
        {
            ClearSelection();
        }

        /// <summary>
        /// Runs on a worker thread: builds the list for the pin or unpin request, sends it, then
        /// clears the selection and reloads on the main thread.
        /// </summary>
        private void PinClicked(object sender, EventArgs e)
        {
            TaskAdder(Task.Run(() =>
            {
                List<ConversationMasterModel> conversations;
                bool IsPin = CurrentPinStatus == PinStatus.Pin;
                if (IsPin)
                {
                    conversations = SelectedUnPinConversations.ToList();
                }
                else
                {
                    conversations = SelectedPinConversations.ToList();
                }
                // Every row already in the target state is merged in without duplicates, so the
                // request lists the whole resulting pinned or unpinned set.
                var PinnedItems = Items.Where((x) => x.IsPin == IsPin).ToList();
                PinnedItems.ForEach((x) =>
                {
                    if (conversations.IndexOf(x) < 0)
                    {
                        conversations.Add(x);
                    }
                });
                // For example, two rows already pinned plus two newly selected give four, above
                // the limit of three, so an alert is shown and nothing is sent; the selection
                // stays as it was.
                if (IsPin && conversations.Count > 3)
                {
                    AlertMessages.ShowAlertFromTask("Maximum 3 pins are allowed.");
                    return;
                }
                // Wait blocks the worker thread until the request ends, so the reload below
                // follows the finished request.
                ApiCalls.PinOrUnpinChat(new ChatPinSend()
                {
                    IsPinned = IsPin,
                    ToId = conversations.Select((x) => x.ContactId).ToList()
                }).Wait();
                Device.BeginInvokeOnMainThread(() =>
                {
                    ClearSelection();
                    RefreshData();
                });
            }));
        }

        /// <summary>
        /// Muting needs a duration, so the Mute status opens or closes the duration popup; any
        /// other status runs MuteAction at once, which then unmutes the selected muted rows.
        /// </summary>
        private void MuteClicked(object sender, EventArgs e)
        {
            if (CurrentMuteStatus == MuteStatus.Mute)
            {
                if (MutePopup.IsVisible != true)
                {
                    FillMutePopVisible();
                }
                else
                {
                    GeneralMethods.HideOrShowTheView(MutePopup);
                }
            }
            else
            {
                _ = Task.Run(MuteAction);
            }
        }
        /// <summary>
        /// Confirming the popup closes it and mutes the selected rows with the chosen duration.
        /// </summary>
        void OkMuteClicked(object sender, EventArgs e)
        {
            GeneralMethods.HideOrShowTheView(MutePopup);
            _ = Task.Run(MuteAction);
        }
        void CancelMuteClicked(object sender, EventArgs e)
        {
            GeneralMethods.HideOrShowTheView(MutePopup);
        }
        /// <summary>
        /// Applies the mute or unmute to the selected rows: sets their flags on the main thread,
        /// sends the request with the contact ids, then clears the selection on the main thread.
        /// </summary>
        Action MuteAction
        {
            get
            {
                return () =>
                {
                    try
                    {
                        List<ConversationMasterModel> conversations;
                        bool IsMute = CurrentMuteStatus == MuteStatus.Mute;
                        if (IsMute)
                        {
                            conversations = SelectedUnMuteConversations;
                        }
                        else
                        {
                            conversations = SelectedMuteConversations;
                        }
                        // Row flags are bound to the UI, so they are changed on the main thread.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            conversations.ForEach(x => { x.IsMute = IsMute; x.IsSelected = false; });
                        });
                        // The ids are copied before ClearSelection is queued, because
                        // conversations refers to the live selection list that ClearSelection
                        // empties.
                        var MuteToList = new List<string>();
                        conversations.ForEach(x => { MuteToList.Add(x.ContactId); });
                        // Muting sends an end time from GetMuteTime; unmuting sends the current
                        // time.
                        ApiCalls.MuteOrUnmuteChat(new ChatMuteSend()
                        {
                            IsMuted = IsMute,
                            MuteTo = MuteToList,
                            MuteFor = IsMute ? GetMuteTime() : DateTime.Now
                        });

                        Device.BeginInvokeOnMainThread(() =>
                        {
                            ClearSelection();
                        });
                    }
                    catch (Exception ex)
                    {
                        AppCenterMethods.TrackError(ex);
                    }
                };
            }
        }

        /// <summary>
        /// Turns the selected duration option into an end time. It expects MuteForDetailList to be
        /// loaded with a selected entry, which FillMutePopVisible and CustomRadio_CheckedChanged
        /// keep.
        /// </summary>
        DateTime GetMuteTime()
        {
            var Id = MuteForDetail.MuteForDetailList.FirstOrDefault(x => x.IsSelected).Id;
            TimeSpan span = new TimeSpan();
            // For example, Id 2 chosen at 10:00 gives 18:00 the same day; an Id outside 1 to 7
            // leaves a zero span and returns the current time.
            switch (Id)
            {
                case 1:
                    span = TimeSpan.FromHours(1);
                    break;
                case 2:
                    span = TimeSpan.FromHours(8);
                    break;
                case 3:
                    span = TimeSpan.FromDays(1);
                    break;
                case 4:
                    span = TimeSpan.FromDays(7);
                    break;
                case 5:
                    span = TimeSpan.FromDays(30);
                    break;
                case 6:
                    span = TimeSpan.FromDays(365);
                    break;
                case 7:
                    // Id 7 gives the largest DateTime instead of adding a span.
                    return DateTime.MaxValue;
            }
            return DateTime.Now.Add(span);
        }
        void CreateGroup()
        {
            _ = Navigation.PushAsync(new ContactTabbedPage(true));
        }
        /// <summary>
        /// Keeps a single duration checked: when one radio turns on, every other option is marked
        /// unselected.
        /// </summary>
        void CustomRadio_CheckedChanged(object sender, bool e)
        {
            if (e)
            {
                if (!(sender is CustomRenderers.CustomRadio radio)) { return; }
                if (!(radio.BindingContext is MuteForDetail context)) { return; }
                MuteForDetail.MuteForDetailList.ForEach(x =>
                {
                    if (context.Id != x.Id)
                    {
                        x.IsSelected = false;
                    }
                });
                // Setting ItemsSource to null and back makes the list rebuild its rows so they
                // show the updated flags.
                MuteList.ItemsSource = null;
                MuteList.ItemsSource = MuteForDetail.MuteForDetailList;
            }
        }

        /// <summary>
        /// Clearing the search text switches the list back to the full Items collection.
        /// </summary>
        private void MainSearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(e.NewTextValue))
            {
                MainList.ItemsSource = Items;
            }
        }

        /// <summary>
        /// Loads a page into SearchResults instead of Items.
        /// </summary>
        private void MainSearchBar_SearchButtonPressed(object sender, EventArgs e)
        {
            _ = LoadData(DirectionEnum.Bottom, MainSearchBar.Text);
        }
        /// <summary>
        /// Starts a reload and returns a completed task at once, so the caller does not wait for
        /// the data.
        /// </summary>
        protected override Task LoadDataAsync()
        {
            RefreshData();
            return Task.CompletedTask;
        }
    }
}
