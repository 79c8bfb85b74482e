/*
 * A list cell whose layout is declared in XAML that is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace ConclaveApp.Chat.Views.CustomCells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReceivedDocumentViewCell : ViewCell
    {
        public ReceivedDocumentViewCell()
        {
            // Builds the views declared in XAML, which don't exist before this call.
            InitializeComponent();
        }
    }
}
