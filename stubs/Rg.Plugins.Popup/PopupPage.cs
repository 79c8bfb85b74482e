// Stand-in for Rg.Plugins.Popup (not served here): the page shown above the current page.
// It is never rendered; PopupNavigation keeps it on the stack and the host prints it.
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public static readonly BindableProperty AnimationProperty =
            BindableProperty.Create(nameof(Animation), typeof(ScaleAnimation), typeof(PopupPage), default(ScaleAnimation));

        // Carried only: the stand-in shows and hides popups at once.
        public ScaleAnimation Animation
        {
            get { return (ScaleAnimation)GetValue(AnimationProperty); }
            set { SetValue(AnimationProperty, value); }
        }

        public bool CloseWhenBackgroundIsClicked { get; set; } = true;

        /// <summary>
        /// A tap on the dimmed area outside the popup (the host's hook). Closes the popup when
        /// OnBackgroundClicked returns true.
        /// </summary>
        public void SendBackgroundClick()
        {
            if (OnBackgroundClicked())
            {
                PopupNavigation.Remove(this);
            }
        }

        protected virtual bool OnBackgroundClicked()
        {
            return CloseWhenBackgroundIsClicked;
        }

        /// <summary>
        /// False lets the back press close this popup (PopupNavigation.SendBackPressed pops it).
        /// Page's own handler would try a modal pop instead.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return false;
        }
    }
}
