using System;
using System.Threading.Tasks;
using ConclaveApp.Chat.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ConclaveApp.Chat.Views
{
    /// <summary>
    /// Shows a chat image full size. For a new image it previews the picked picture, takes a
    /// caption into the message and, on Send, runs the caller's send action and closes.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MediaDetailPage : ContentPage
    {
        readonly ChatDetail ChatItem;
        readonly Action OnSend;

        public MediaDetailPage(ChatDetail chat, Action onSend, bool IsNewMedia)
        {
            InitializeComponent();
            ChatItem = chat;
            OnSend = onSend;

            MediaImage.Source = IsNewMedia ? chat.MediaSourceActual : chat.DisplayMediaSource;
            CaptionGrid.IsVisible = IsNewMedia;
            CaptionLabel.Text = chat.Message;
            CaptionLabel.IsVisible = !IsNewMedia && !string.IsNullOrEmpty(chat.Message);
        }

        async void SendClicked(object sender, EventArgs e)
        {
            SendButton.IsEnabled = false;
            ChatItem.Message = CaptionEntry.Text;
            // The send action waits for the upload, so it runs off the main thread.
            _ = Task.Run(() => OnSend?.Invoke());
            await Navigation.PopAsync();
        }
    }
}
