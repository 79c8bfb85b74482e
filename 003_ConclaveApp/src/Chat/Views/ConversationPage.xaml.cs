/*
 * Shows a paged chat with one contact or group and lets the user send text, photos and documents,
 * block or unblock the contact, and delete selected messages. The constructor wires the list
 * template, commands and event handlers. OnAppearing fetches the block status, subscribes to
 * incoming messages and, unless DoNotRefresh is set, reloads through RefreshData and LoadData.
 * Every change to Items goes through AddOrInsertInCollection, which renumbers each row's Index so
 * that Index 0 is always the oldest loaded message. When that row scrolls into view, the next
 * older page is loaded.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ConclaveApp.Chat.Models;
using ConclaveApp.CustomRenderers;
using ConclaveApp.Helpers;
using ConclaveApp.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ConclaveApp.Chat.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ConversationPage : ContentPage
	{
		/// <summary>
		/// Also used as the GetMessages request; LoadData overwrites its PageIndex before each
		/// call, so the initial 0 is never sent.
		/// </summary>
		public GetChatModel ChatModel;
		/// <summary>
		/// Set before pushing pickers or media pages so the next OnAppearing skips the reload;
		/// OnAppearing clears it after that one use.
		/// </summary>
		public bool DoNotRefresh;

		/// <summary>
		/// A true choice gives the text shown when the user's own messaging is off; EditorEnable
		/// passes !Allowed here.
		/// </summary>
		private string GetChatBlockMessage(bool choice) => choice ? $"Enable your personal messaging to chat with { PersonName}" : $"{ PersonName} is not available for chat.";

		public string PersonName;
		private readonly string ImageLink;
		private bool _Busy = false;
		private GroupInfoModel groupInfo;
		private bool GroupMute;
		private bool MediaIsEdit;
		/// <summary>
		/// Forwards the group's name, picture and id with IsGroup true and mute off, and keeps the
		/// model for the group info page.
		/// </summary>
		public ConversationPage(GroupInfoModel groupInfoModel) : this(groupInfoModel.GroupName, groupInfoModel.GroupProfile, groupInfoModel.GroupId, true, false, groupInfoModel) { }

		/// <summary>
		/// Next page number to request. LoadData post-increments it, so the first load asks for 1,
		/// the next for 2; RefreshData resets it to 1.
		/// </summary>
		private int PageIndex = 1;

		private bool IsBlocked;
		private ToolbarItem toolbarItem;
		/// <summary>
		/// Null means the page is not in selection mode; HoldItemSelected creates the list and
		/// ClearSelectedItems sets it back to null.
		/// </summary>
		private List<ChatDetail> SelectedItems;


		public ConversationPage(string PersonName, string PersonImageLink, string PersonId, bool IsGroup = false, bool IsMute = false, GroupInfoModel groupInfo = null)
		{
			InitializeComponent();
			PageBackgroundImage.Source = Helpers.Settings.BackgroundImage;
			this.groupInfo = groupInfo;
			GroupMute = IsMute;
			MainList.ItemTemplate = new MessageTemplateSelector(IsGroup);
			this.PersonName = PersonName;
			this.ImageLink = PersonImageLink;
			Info = new Banner { Line1 = PersonName, ImageUrl = PersonImageLink };

			ChatModel = new GetChatModel() { PageIndex = 0, ToContactId = PersonId, IsGroup = IsGroup };
			Items = new ObservableCollection<ChatDetail>();
			SendMessageCommand = new Command(() => { SendMessage(msgEntry); });
			OpenMediaCommand = new Command(() => { OpenMedia(); });
			OpenCameraCommand = new Command(() => { OpenMedia(true); });

			MainList.ItemSelected += async (object s, SelectedItemChangedEventArgs e) =>
			{
				if (e.SelectedItem == null)
					return;

				// Clearing the selection lets the same row be tapped again; it also raises
				// ItemSelected with null, which the check above ignores.
				MainList.SelectedItem = null;

				ChatDetail chat = e.SelectedItem as ChatDetail;

				if (chat.GetMsgType == ChatDetail.MsgType.ReceiveMedia || chat.GetMsgType == ChatDetail.MsgType.SendMedia)
				{
					// Media opens full screen only with an absolute URI and visible media;
					// otherwise HideMedia is cleared, so the first tap reveals hidden media.
					if (chat.MediaSourceLink != null &&
							!chat.HideMedia && Uri.TryCreate(chat.MediaSourceLink, UriKind.Absolute,
									out var result))
					{
						await Navigation.PushAsync(
							new MediaDetailPage(chat, null, false));
						DoNotRefresh = true;
					}
					else
						chat.HideMedia = false;
				} else if (chat.GetMsgType == ChatDetail.MsgType.ReceivceAttachment || chat.GetMsgType == ChatDetail.MsgType.SendAttachment)
				{
					if (chat.AttachmentLink != null)
						GeneralMethods.OpenLink(chat.AttachmentLink);
				}
			};

			MainList.ItemAppearing += MainList_ItemAppearing;
			this.BindingContext = this;
			AttachEditorFocusHandlers();
			KeyBoardHelper.SetKeyBoardHelper(this, SendMessageGrid);

			// The nullable cached flag is set by EditorEnable on an earlier load; passing it for
			// both arguments sets the editor state before the server answers.
			if (ChatSettings.IsAvailableForChat != null)
				EditorEnable(true, ChatSettings.IsAvailableForChat == true);

			SetupToolBarForBlock();
		}

		public bool Busy
		{
			get { return _Busy; }
			set
			{
				_Busy = value;
				OnPropertyChanged(nameof(Busy));
			}
		}

		public Banner Info { get; private set; }
		public ObservableCollection<ChatDetail> Items { get; set; }
		public Command OpenCameraCommand { get; }
		public Command OpenMediaCommand { get; }
         /// <summary>
         /// Each access builds a new delegate. It appends the row on the main thread, uploads the
         /// bytes as base64 and blocks on the reply; a null reply shows error.png, while success
         /// stores the link and id and sets MediaIsEdit.
         /// </summary>
         private Action<ChatDetail, byte[]> SendMediaAction =>
	        new Action<ChatDetail, byte[]>((messageModel, imageBytes) =>
	        {
		        string base64 = Convert.ToBase64String(imageBytes);
		        SendMessageModel model = new SendMessageModel();
		        model.ContactId = ChatModel.ToContactId;
		        model.ImageName = messageModel.MediaName;
		        model.ImageSource = base64;
		        model.Message = messageModel.Message;
		        model.IsGroup = ChatModel.IsGroup;

		        Device.BeginInvokeOnMainThread(() =>
		        {
			        AddOrInsertInCollection(Items,
				        new List<ChatDetail>() { messageModel }, false);
		        });
		        var result = ApiCalls.SendMessage(model).Result;

		        if (result == null)
		        {
			        messageModel.LoadingImage = "error.png";
			        return;
		        }
		        messageModel.LoadingImage = null;
		        messageModel.MediaSourceLink = result.MediaSourceLink;
		        messageModel.MessageID = result.MessageID;
		        MediaIsEdit = true;
	        });

        public Command SendMessageCommand { get; }

		/// <summary>
		/// With IsInsert and a non-empty list, the rows go to the front in their own order: [a,b]
		/// into [c] gives [a,b,c]. Otherwise they are appended, including when IsInsert is set but
		/// the list is empty.
		/// </summary>
		public void AddOrInsertInCollection(ObservableCollection<ChatDetail> TempPosts, List<ChatDetail> result, bool IsInsert, bool FromPostAdd = false)
		{
			try
			{
				// The placeholder row appears only when there is nothing to add and nothing shown
				// yet.
				if ((result?.Any() != true) && TempPosts.Count == 0)
				{
					TempPosts.Add(new ChatDetail() { Message = "Send a message to start a conversation.", MessageType = ChatDetail.MsgType.TimeNotation });
					return;
				}

				if (IsInsert && TempPosts.Any())
				{
					int Index = 0;
					foreach (var item in result)
					{
						TempPosts.Insert(Index++, item);
					}
				}
				else
				{
					foreach (var item in result)
					{
						TempPosts.Add(item);
					}
				}

				MainList.ScrollTo(result.LastOrDefault(), ScrollToPosition.Start, false);

				// Renumbering keeps Index equal to the position, which MainList_ItemAppearing
				// relies on to detect the oldest row.
				for (int i = 0; i < TempPosts.Count; i++)
				{
					TempPosts[i].Index = i;
				}
			}
			catch (Exception ex)
			{
				AppCenterMethods.TrackError(ex);
			}
		}

		public void DeleteItem()
		{
			if (SelectedItems == null)
				return;

			// The server delete is not awaited; the rows are removed locally at once.
			ApiCalls.DeleteChatMedia(SelectedItems.Select(x => x.MessageID));

			SelectedItems.ForEach(x => Items.Remove(x));
			// With groupInfo cleared, the group info page is later opened with null instead of the
			// cached model.
			groupInfo = null;

			for (int i = 0; i < Items.Count; i++)
			{
				Items[i].Index = i;
			}

			ClearSelectedItems();
		}

		/// <summary>
		/// A blocked contact leads to the unblock prompt; blank text is ignored. The row is shown
		/// at once while the send is not awaited, so it carries no MessageID.
		/// </summary>
		public void SendMessage(CustomEditor entry)
		{
			if (IsBlocked)
			{
				SendButtonWhenPersonBlockedClicked();
				return;
			}

			if (string.IsNullOrWhiteSpace(entry.Text))
				return;

			ChatDetail chat = new ChatDetail()
			{
				Index = Items.Count,
				Message = entry.Text,
				MessageType = ChatDetail.MsgType.Send,
				Time = DateTime.Now.ToString("HH:mm")
			};

			ApiCalls.SendMessage(new SendMessageModel() { ContactId = ChatModel.ToContactId, Message = entry.Text, IsGroup = ChatModel.IsGroup });
			AddOrInsertInCollection(Items, new List<ChatDetail>() { chat }, false);
			entry.Text = string.Empty;
		}

		private void SetupToolBarForBlock()
		{
			// iOS uses the BlockButton on the page; other platforms get a secondary toolbar item,
			// labelled from IsBlocked, which is still false here.
			if (Device.RuntimePlatform == Device.iOS)
			{
				BlockButton.Clicked += async (object s, EventArgs e) =>
				{
					await UnBlockOrBlockPersonAsync().ConfigureAwait(false);
				};

				BlockButton.IsVisible = true;
				return;
			}

			toolbarItem = new ToolbarItem(IsBlocked ? "Unblock" : "Block", null,
	 async () =>
									 {
										 await UnBlockOrBlockPersonAsync();
									 }, ToolbarItemOrder.Secondary);
			ToolbarItems.Add(toolbarItem);


		}
		/// <summary>
		/// Requests the opposite of IsBlocked and treats the returned value as the new state; if it
		/// matches the current one, no label changes. The refresh spinner covers the call and is
		/// cleared in finally.
		/// </summary>
		private async Task UnBlockOrBlockPersonAsync()
		{
			try
			{
				MainList.IsRefreshing = true;

				var status = await GeneralMethods.BlockUserForChatAsync(this, PersonName, ChatModel.ToContactId, !IsBlocked);

				if (IsBlocked == status)
					return;

				IsBlocked = status;
				if (Device.RuntimePlatform == Device.iOS)
				{
					BlockButton.Text = status ? "Unblock" : "Block";

				}
				else
				{
					toolbarItem.Text = status ? "Unblock" : "Block";
				}
			}
			catch (Exception ex)
			{
				AppCenterMethods.TrackError(ex);
			}
			finally
			{
				MainList.IsRefreshing = false;
			}
		}
		protected override void OnAppearing()
		{
			base.OnAppearing();

			// The block status is fetched on every appearance; a failed fetch is ignored and
			// leaves the send button as it was, while a successful one updates the label and
			// enables the button on the main thread.
			ApiCalls.GetBlockStatus(ChatModel.ToContactId).ContinueWith(t =>
			{
				if (t.IsFaulted)
					return;

				var status = t.Result;

				Device.BeginInvokeOnMainThread(() =>
				{
					if (IsBlocked != status)
					{
						IsBlocked = status;
						if (Device.RuntimePlatform == Device.iOS)
						{
							BlockButton.Text = status ? "Unblock" : "Block";
						}
						else
						{
							if (toolbarItem != null)
								toolbarItem.Text = status ? "Unblock" : "Block";
						}
					}
					sendButton.InputTransparent = false;
					sendButton.IsEnabled = true;
				});
			});

			// Paired with the unsubscribe in OnDisappearing, so incoming messages are handled only
			// while the page is visible.
			MessagingCenter.Subscribe<MessageNotificationArgs>(this, "MessageReceived",
				(item) => App_NotificationReceived(null, item), null);

			if (!DoNotRefresh)
			{
				RefreshData();
			}
			DoNotRefresh = false;
			NotificationHandler.ClearAllNotifications();
		}

		private async void SendButtonWhenPersonBlockedClicked()
		{
			bool answer = await DisplayAlert(null, $"Unblock {PersonName} to send a message.", "Unblock", "Cancel");

			if (!answer)
				return;

			await UnBlockOrBlockPersonAsync();
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			MessagingCenter.Unsubscribe<MessageNotificationArgs>(this, "MessageReceived");
		}

		/// <summary>
		/// Only messages for this conversation are added; the unread counter is then reset because
		/// the message is on screen.
		/// </summary>
		void App_NotificationReceived(object sender, MessageNotificationArgs e)
		{
			if (e.ContactID == ChatModel.ToContactId)
			{
				var item = e.Message;
				Device.BeginInvokeOnMainThread(() =>
				{
					AddOrInsertInCollection(Items, new List<ChatDetail>() { item }, false);
				});
				ApiCalls.ResetCounter(ChatModel.ToContactId);
			}
		}

		/// <summary>
		/// The ItemAppearing handler is removed for the whole load so rows added here cannot start
		/// a second load, and it is reattached on every exit. The spinner runs only when the list
		/// is empty, and is cleared on the UI context.
		/// </summary>
		async Task LoadData(DirectionEnum Direction = DirectionEnum.Bottom)
		{
			MainList.ItemAppearing -= MainList_ItemAppearing;

			// The page number advances before the request, so after a null result the next scroll
			// asks for the following page.
			ChatModel.PageIndex = PageIndex++;
			var request = ApiCalls.GetMessages(ChatModel);

			if (Items.Count == 0)
			{
				MainList.IsRefreshing = true;

				request.ContinueWith(_ => MainList.IsRefreshing = false, TaskScheduler.FromCurrentSynchronizationContext());
			}
			var (result, status) = await request;



			if (result == null)
			{
				// Older messages can still be asked for on the next scroll.
				Device.BeginInvokeOnMainThread(() => MainList.ItemAppearing += MainList_ItemAppearing);
				return;
			}

			var messages = result.ChatDetail;
			// The title is rebound to the server's profile image with the current name.
			TitleGrid.BindingContext = new { ImageLink = result.UserProfile, Name = PersonName };
			EditorEnable(result.IsAvailable, status);



			if (Direction == DirectionEnum.Top)
				AddOrInsertInCollection(Items, messages, true);
			else
				AddOrInsertInCollection(Items, messages, false);

			Device.BeginInvokeOnMainThread(() => MainList.ItemAppearing += MainList_ItemAppearing);
		}

		/// <summary>
		/// Loads older messages when the oldest row appears, except while Busy is set by an editor
		/// focus change.
		/// </summary>
		async void MainList_ItemAppearing(object sender, ItemVisibilityEventArgs e)
		{
			if ((e.Item as ChatDetail).Index == 0 && !Busy)
				await LoadData(DirectionEnum.Top);
		}

		/// <summary>
		/// The picker result gives the name in Item1 and the data in Item2. A placeholder row with
		/// a loading image is added, the send is waited on in the continuation, and the row is
		/// finished or marked with an error image on the main thread.
		/// </summary>
		private void OpenDocument(object sender, EventArgs e)
		{
			DoNotRefresh = true;
			GeneralMethods.OpenForAttachment().ContinueWith(t =>
			{
				SendMessageModel model = new SendMessageModel
				{
					ContactId = ChatModel.ToContactId,
					Attachment = t.Result.Item2,
					AttachmentName = t.Result.Item1,
					IsGroup = ChatModel.IsGroup
				};

				var documentMessage = new ChatDetail
				{
					AttachmentName = t.Result.Item1,
					MessageType = ChatDetail.MsgType.Send,
					Time = DateTime.Now.ToString("HH:mm"),
					DocumentImage = "loadingnew.gif",
					IsBusy = true
				};

				Device.BeginInvokeOnMainThread(() =>
				{
					AddOrInsertInCollection(Items,
						new List<ChatDetail>() { documentMessage }, false);
				});

				var result = ApiCalls.SendMessage(model).Result;

				Device.BeginInvokeOnMainThread(() =>
				{
					documentMessage.IsBusy = false;
					if (result == null)
					{
						documentMessage.DocumentImage = "errorImage.png";
						return;
					}

					documentMessage.AttachmentName = result.AttachmentName;
					documentMessage.AttachmentLink = result.AttachmentLink;
					documentMessage.Time = result.Time;
					documentMessage.MessageID = result.MessageID;
					documentMessage.DocumentImage = "doc.png";
				});
			});


		}
		/// <summary>
		/// For example, UserAvailable true and Allowed false shows the frame with the
		/// enable-messaging text and hides the editor and send button. Allowed is cached in
		/// ChatSettings for the next page created.
		/// </summary>
		void EditorEnable(bool UserAvailable, bool Allowed)
		{
			UnblockFrame.IsVisible = !UserAvailable || !Allowed;
			sendButton.IsVisible = msgEntry.IsVisible = !UnblockFrame.IsVisible;

			if (UnblockFrame.IsVisible)
				UserMsgText.Text = GetChatBlockMessage(!Allowed);

			ChatSettings.IsAvailableForChat = Allowed;
		}

		void OpenMedia(bool Camera = false)
		{
			DoNotRefresh = true;
			(Camera ? GeneralMethods.OpenCamera() : GeneralMethods.OpenGallery())
			.ContinueWith(t =>
			{
				// A null byte array means nothing was picked.
				if (t.Result.Item1 == null)
					return;

				ImageSource source = ImageSource.FromStream(() => new MemoryStream(t.Result.Item1));
				var messageModel = new ChatDetail()
				{
					Index = Items.Count,

					MessageType = ChatDetail.MsgType.Send,
					Time = DateTime.Now.ToString("HH:mm"),
					MediaSourceActual = source,

					LoadingImage = "loadingnew.gif",
					MediaName = t.Result.Item2,
					MediaSourceLink = "test"
				};
				// The row is not added here; it is added only when the detail page invokes the
				// send callback.
				Device.BeginInvokeOnMainThread(async () =>
				{
					await Navigation.PushAsync(
						new MediaDetailPage(messageModel,
							() =>
							{
								SendMediaAction.Invoke(messageModel,
									t.Result.Item1);
							}, true));
					DoNotRefresh = true;
				});


			});
		}

		/// <summary>
		/// Restarts paging from page 1 with an empty list, then resets the unread counter after the
		/// load.
		/// </summary>
		private async void RefreshData()
		{
			PageIndex = 1;
			Items.Clear();
			await LoadData();
			ApiCalls.ResetCounter(ChatModel.ToContactId);
		}
		/// <summary>
		/// Raises the change on the main thread so bindings to Info re-read the banner.
		/// </summary>
		void ShowBanner()
		{
			Device.BeginInvokeOnMainThread(
				() => OnPropertyChanged("Info")
			);
		}

		/// <summary>
		/// A long press toggles the row. On Android the back button is hidden while selecting, and
		/// the delete item is added only once.
		/// </summary>
		public void HoldItemSelected(object bindingContext)
		{
			var chat = bindingContext as ChatDetail;

			if (chat == null)
				return;

			chat.IsSelected = !chat.IsSelected;

			if (Device.RuntimePlatform == Device.Android)
				NavigationPage.SetHasBackButton(this, false);

			if (SelectedItems == null)
				SelectedItems = new List<ChatDetail>();

			if (chat.IsSelected)
			{
				SelectedItems.Add(chat);
				if (!ToolbarItems.Contains(DeleteToolbarItem))
					ToolbarItems.Add(DeleteToolbarItem);
			}
			else
				SelectedItems.Remove(chat);
		}

		ToolbarItem _ToolbarItem;
		/// <summary>
		/// Created once and cached so that Contains and Remove find the same instance.
		/// </summary>
		ToolbarItem DeleteToolbarItem =>
			_ToolbarItem ?? (_ToolbarItem = new ToolbarItem()
			{

				Icon = "delete.png",
				Text = "Delete",
				Order = ToolbarItemOrder.Default,
				Command = new Command(async () =>
				{
					string action =
						await DisplayActionSheet("Are you sure ?", null, null, "Yes", "No");
					if ("Yes" == action)
					{
						DeleteItem();
					}
				})
			});

		/// <summary>
		/// Needs SelectedItems to be non-null; it unmarks every row, leaves selection mode and
		/// restores the back button.
		/// </summary>
		void ClearSelectedItems()
		{
			SelectedItems.ForEach(x => x.IsSelected = false);
			SelectedItems = null;
			ToolbarItems.Remove(DeleteToolbarItem);
			NavigationPage.SetHasBackButton(this, true);
		}

		/// <summary>
		/// With a selection active, back only clears it and keeps the page open.
		/// </summary>
		protected override bool OnBackButtonPressed()
		{
			if (SelectedItems != null)
			{
				ClearSelectedItems();
				return true;
			}
			return base.OnBackButtonPressed();
		}

		/// <summary>
		/// Groups open the info page with the cached model unless MediaIsEdit is set; its callbacks
		/// update mute and the banner, using GroupIcon.png for an empty picture. Contacts open a
		/// profile page with the id parsed as an int.
		/// </summary>
		async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
		{
			if (ChatModel.IsGroup)
			{
				await Navigation.PushAsync(
					new GroupInfo(MediaIsEdit ? null : groupInfo, ChatModel.ToContactId,
						(IsMute) => GroupMute = IsMute, (info) =>
						{
							groupInfo = info;
							PersonName = info.GroupName;
							Info.Line1 = groupInfo.GroupName;
							Info.ImageUrl = string.IsNullOrEmpty(groupInfo.GroupProfile) ?
								"GroupIcon.png" : groupInfo.GroupProfile;

							OnPropertyChanged("Info");
						}, GroupMute)).ConfigureAwait(false);
			}
			else // if user
			{
				await Navigation.PushAsync(new ProfilePage(Convert.ToInt32(ChatModel.ToContactId), true)).ConfigureAwait(false);
			}
		}

		/// <summary>
		/// For two seconds Busy is set and the handlers are detached, so repeated focus events do
		/// not stack and rows appearing in that time do not call LoadData.
		/// </summary>
		void MsgEntry_FocusChanged(object sender, FocusEventArgs args)
		{
			Busy = true;
			DetachEditorFocusHandlers();
			Task.Delay(2000).ContinueWith(_ =>
			{
				AttachEditorFocusHandlers();
				Busy = false;
			}, TaskScheduler.FromCurrentSynchronizationContext());
		}

		void AttachEditorFocusHandlers()
		{
			msgEntry.Unfocused += MsgEntry_FocusChanged;
			msgEntry.Focused += MsgEntry_FocusChanged;
		}

		void DetachEditorFocusHandlers()
		{
			msgEntry.Unfocused -= MsgEntry_FocusChanged;
			msgEntry.Focused -= MsgEntry_FocusChanged;
		}

		/// <summary>
		/// Top inserts a loaded page at the front; Bottom appends it.
		/// </summary>
		public enum DirectionEnum
		{
			Top = 0,
			Bottom = 1
		}
	}
}
