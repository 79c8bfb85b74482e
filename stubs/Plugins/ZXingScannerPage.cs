// Stand-in for ZXing.Net.Mobile.Forms (not served here): a scanner page with no camera. It shows its overlay
// texts; the host feeds what the camera reads through RaiseScanResult, raised off the main thread as the
// real scanner does.
using System.Threading.Tasks;
using Xamarin.Forms;
using ZXing;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingScannerPage : ContentPage
    {
        public delegate void ScanResultDelegate(Result result);

        readonly Label topText = new Label { HorizontalTextAlignment = TextAlignment.Center };
        readonly Label bottomText = new Label { HorizontalTextAlignment = TextAlignment.Center };

        public ZXingScannerPage()
        {
            Content = new StackLayout { Children = { topText, bottomText } };
        }

        public event ScanResultDelegate OnScanResult;

        public bool IsScanning { get; set; }

        public string DefaultOverlayTopText
        {
            get => topText.Text;
            set => topText.Text = value;
        }

        public string DefaultOverlayBottomText
        {
            get => bottomText.Text;
            set => bottomText.Text = value;
        }

        // Called by the host (`scan TEXT`); a page that is not scanning ignores the code.
        public Task RaiseScanResult(Result result)
        {
            if (!IsScanning)
                return Task.CompletedTask;
            return Task.Run(() => OnScanResult?.Invoke(result));
        }
    }
}
