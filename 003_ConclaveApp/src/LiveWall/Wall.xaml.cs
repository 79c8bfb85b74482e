/*
 * Shows the wall as an endlessly scrolling list. RefreshData resets PageIndex, HasMore and the
 * items, then LoadData fetches one page through ApiCalls.GetWallData and appends its posts. Each
 * time the last row appears, ItemAppearing asks LoadData for the next page. Busy blocks a second
 * fetch while one is awaited, and HasMore stops paging after the first empty or null page until
 * the next refresh.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using ConclaveApp.Helpers;
using ConclaveApp.LiveWall.BusinessLogic;
using ConclaveApp.LiveWall.Model;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ConclaveApp.LiveWall
{
    /// <summary>
    /// The social wall: the feed from Wall/WallData, a page at a time, through the image,
    /// image-and-text and text cells. A post opens its detail page; the toolbar adds a post.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Wall : BaseContentPage
    {
        readonly ObservableCollection<PostDataModel> Items = new ObservableCollection<PostDataModel>();
        /// <summary>
        /// The next page to request; it rises only after a page that returned posts.
        /// </summary>
        int PageIndex = 1;
        bool Busy;
        bool HasMore = true;

        public Wall()
        {
            InitializeComponent();
            PostList.ItemTemplate = new MyDataTemplateSelector();
            PostList.ItemsSource = Items;
            PostList.RefreshCommand = new Command(async () => await RefreshData());
            ToolbarItems.Add(new ToolbarItem
            {
                Text = "New post",
                Order = ToolbarItemOrder.Primary,
                Command = new Command(async () => await Navigation.PushAsync(new EditPostPage(null)))
            });
        }

        protected override void OnAppearing()
        {
            // Reloads on every appearance, so a post just added or changed shows.
            IsFirstTime = true;
            base.OnAppearing();
        }

        protected override Task LoadDataAsync() => RefreshData();

        async Task RefreshData()
        {
            PageIndex = 1;
            HasMore = true;
            Items.Clear();
            await LoadData();
        }

        async Task LoadData()
        {
            if (Busy || !HasMore)
                return;
            Busy = true;
            // IsRefreshing follows Busy, so the list's refresh spinner shows for each fetch,
            // including fetches started by scrolling.
            PostList.IsRefreshing = true;
            var result = await ApiCalls.GetWallData(new WallSearch { PageIndex = PageIndex });
            Busy = false;
            PostList.IsRefreshing = false;

            // Example: pages 1 and 2 return posts, so PageIndex becomes 3; page 3 returns nothing,
            // so HasMore turns false and later calls return early until a refresh.
            if (result?.Any() == true)
            {
                PageIndex++;
                foreach (var post in result)
                    Items.Add(post);
            }
            else
                HasMore = false;
            Items.ApplyNoRecord(PostList, "NoRecord.png", "No posts yet.");
        }

        void PostList_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            // The returned task is not awaited; the Busy check in LoadData stops a second fetch
            // from starting while one is still running.
            if (e.Item == Items.LastOrDefault())
                _ = LoadData();
        }

        async void PostList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Clearing the selection leaves no row highlighted, so the same post can be tapped
            // again.
            PostList.SelectedItem = null;
            if (e.Item is PostDataModel post)
                await Navigation.PushAsync(new DetailPage(post.WallId, 0));
        }
    }
}
