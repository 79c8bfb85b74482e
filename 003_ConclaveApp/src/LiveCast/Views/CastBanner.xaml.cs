/*
 * Shows a banner that stays hidden until its parent page appears, fetches a session message and
 * shows itself only if that message has text. Setting ParentPage moves the Appearing handler from
 * the old page to the new one. Tapping the banner fetches the current cast id and pushes a web
 * page for it.
 */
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

            // Hidden until LoadData gets a message that is not blank.
            IsVisible = false;
        }

        static void ParentPagePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Detaching from the old page stops a replaced page from still triggering loads.
            var castBanner = bindable as CastBanner;

            // The message is requested on each Appearing of the page set last.
            if (oldValue is Page oldPage)
                oldPage.Appearing -= castBanner.LoadData;
            if (newValue is Page newPage)
                newPage.Appearing += castBanner.LoadData;
        }

        private async void LoadData(object sender, EventArgs e)
        {
            var sessionMessage = await ApiCalls.GetCastSession();

            // A blank or whitespace reply hides the banner.
            BannerMessage.Text = sessionMessage;
            IsVisible = !string.IsNullOrWhiteSpace(sessionMessage);
        }

        /// <summary>
        /// Opens the page of the cast running now.
        /// </summary>
        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            var castId = await ApiCalls.GetCurrentCastId();
            // An id of zero or below means there is no cast to open, so nothing is pushed.
            if (castId <= 0)
                return;
            // Uses the parent page's navigation stack when ParentPage is set, and the view's own
            // otherwise.
            await (ParentPage?.Navigation ?? Navigation).PushAsync(new FullWebViewPage(castId));
        }
    }
}
