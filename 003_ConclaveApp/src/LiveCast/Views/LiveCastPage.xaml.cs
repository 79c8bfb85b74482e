using System.Threading.Tasks;
using ConclaveApp.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ConclaveApp.LiveCast.Views
{
    /// <summary>
    /// The live cast section: the banner shows the session live now (GetCastSession) and opens
    /// its page when tapped; without a session a notice says so.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LiveCastPage : BaseContentPage
    {
        public LiveCastPage()
        {
            InitializeComponent();
            Banner.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(IsVisible))
                    NoSessionLabel.IsVisible = !Banner.IsVisible;
            };
        }

        // The banner loads itself on each appearance.
        protected override Task LoadDataAsync() => Task.CompletedTask;
    }
}
