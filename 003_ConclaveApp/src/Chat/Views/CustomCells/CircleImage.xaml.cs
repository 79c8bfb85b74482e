/*
 * Code-behind for a compiled XAML view that adds no logic beyond loading its layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ConclaveApp.Chat.Views.CustomCells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CircleImage : ContentView
    {
        public CircleImage()
        {
            InitializeComponent();
        }
    }
}
