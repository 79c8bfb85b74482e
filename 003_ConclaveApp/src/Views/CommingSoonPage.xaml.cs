/*
 * Placeholder page whose data load shows the busy indicator, points the image at a remote picture,
 * then hides the indicator half a second later.
 */
using System.Threading.Tasks;
using ConclaveApp.Helpers;
using Xamarin.Forms.Xaml;

namespace ConclaveApp.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CommingSoonPage : BaseContentPage
	{


		public CommingSoonPage()
		{
			InitializeComponent();
		}

        protected override async Task LoadDataAsync()
        {
            Indicator.IsVisible = true;
            this.image.Source = "http://www.conference-site.example/Images/coming-soon.png?v=1";
            // The fixed delay does not wait for the image download to finish.
            await Task.Delay(500);
            Indicator.IsVisible = false;
        }
    }
}
