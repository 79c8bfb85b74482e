/*
 * A ViewCell whose layout comes from its compiled XAML; its only behaviour is a tap handler that
 * passes the tapped view to a shared animation helper.
 */
using System;
using ConclaveApp.Helpers;
using ConclaveApp.LiveWall.Model;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ConclaveApp.LiveWall.CustomCells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OnlyTextCell : ViewCell
    {
        public OnlyTextCell()
        {
            InitializeComponent();
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            GeneralMethods.AnimateView(sender);
        }
    }
}
