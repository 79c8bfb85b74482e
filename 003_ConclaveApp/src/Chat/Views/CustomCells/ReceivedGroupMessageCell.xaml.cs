/*
 * Code-behind for a ViewCell whose whole layout is declared in compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ConclaveApp.Chat.Views.CustomCells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReceivedGroupMessageCell : ViewCell
    {
        public ReceivedGroupMessageCell()
        {
            // Builds the XAML-declared controls, so it must run before they are used.
            InitializeComponent();
        }
    }
}
