/*
 * Asks the server for the cast's link when the page loads and points the web view at it; a null or
 * empty link shows a not-available message instead.
 */
using System.Threading.Tasks;
using ConclaveApp.Helpers;
using ConclaveApp.LiveWall.BusinessLogic;
using Xamarin.Forms.Xaml;

namespace ConclaveApp.LiveCast.Views
{
    /// <summary>
    /// Shows one cast's web page, whose address the server gives for the cast id.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FullWebViewPage : BaseContentPage
    {
        readonly int CastId;

        public FullWebViewPage(int castId)
        {
            InitializeComponent();
            CastId = castId;
        }

        protected override async Task LoadDataAsync()
        {
            var link = await ApiCalls.GetCastLink(CastId);
            if (string.IsNullOrEmpty(link))
            {
                MessageLabel.Text = "This cast is not available.";
                MessageLabel.IsVisible = true;
                return;
            }
            // Hidden here in case an earlier load showed the message.
            MessageLabel.IsVisible = false;
            CastWebView.Source = link;
        }
    }
}
