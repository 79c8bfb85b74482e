/*
 * A Xamarin.Forms cell whose layout is defined in XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ConclaveApp.Chat.Views.CustomCells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SendMessageCell : ViewCell
    {
        public SendMessageCell()
        {
            // Builds the views declared in XAML; without this call the cell stays empty.
            InitializeComponent();
        }
    }
}
