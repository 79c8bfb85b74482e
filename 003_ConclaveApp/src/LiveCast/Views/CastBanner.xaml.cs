using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ConclaveApp.LiveWall.BusinessLogic;

namespace ConclaveApp.LiveCast.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CastBanner : ContentView
    {
        public static readonly BindableProperty ParentPageProperty =
           BindableProperty.Create(
               propertyName: "ParentPage",
               returnType: typeof(Page),
               declaringType: typeof(CastBanner),
               defaultValue: null,
               defaultBindingMode: BindingMode.OneWay,
               validateValue: null,
               propertyChanged: ParentPagePropertyChanged
           );

        public Page ParentPage
        {
            get { return (Page)GetValue(ParentPageProperty); }
            set { SetValue(ParentPageProperty, value); }
        }

        public CastBanner()
        {
            InitializeComponent();

            // Stays hidden until a non-blank message arrives.
            IsVisible = false;
        }

        static void ParentPagePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var castBanner = bindable as CastBanner;

            // Subscribed whenever ParentPage is set; the message is requested on each Appearing
            // until Disappearing unsubscribes.
            castBanner.ParentPage.Appearing += castBanner.LoadData;
            castBanner.ParentPage.Disappearing += castBanner.ParentPage_Disappearing;
        }

        private void ParentPage_Disappearing(object sender, EventArgs e)
        {
            var parentPage = sender as Page;

            if (parentPage == null)
                return;

            // Both handlers are removed on the first disappearance, so later appearances of the
            // same page do not request the message again.
            parentPage.Appearing -= LoadData;
            parentPage.Disappearing -= ParentPage_Disappearing;
        }

        private async void LoadData(object sender, EventArgs e)
        {
            var notificationMessage = await ApiCalls.GetCastSession();

            // A blank or whitespace reply leaves the banner as it is. Nothing in this class hides
            // it again once shown.
            if (string.IsNullOrWhiteSpace(notificationMessage))
                return;

            BannerMessage.Text = notificationMessage;
            IsVisible = true;
        }

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
        }
    }
}
