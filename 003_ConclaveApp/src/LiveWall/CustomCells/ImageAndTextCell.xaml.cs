/*
 * A list cell built from compiled XAML that passes each tapped view to a shared animation helper
 * and re-assigns its own binding context after the base class handles a context change.
 */
using System;
using ConclaveApp.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ConclaveApp.LiveWall.CustomCells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImageAndTextCell : ViewCell
    {
        public ImageAndTextCell()
        {
            InitializeComponent();
        }      

        void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // The view that raised the tap goes to the helper as is.
            GeneralMethods.AnimateView(sender);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            this.BindingContext = this.BindingContext;
        }
    }
}
