/*
 * Code-behind for a compiled XAML view whose tap handler sets HideMedia to false on the ChatDetail
 * it is bound to.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ConclaveApp.Chat.Models;

namespace ConclaveApp.Chat.Views.CustomCells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoadImageButton : ContentView
    {
        public LoadImageButton()
        {
            InitializeComponent();
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // A null or non-ChatDetail binding context makes the tap do nothing.
            if (BindingContext is ChatDetail chat)
                chat.HideMedia = false;
        }
    }
}
