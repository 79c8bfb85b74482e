/*
 * A list cell whose layout comes from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ConclaveApp.Chat.Views.CustomCells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SendDocumentViewCell : ViewCell
    {
        public SendDocumentViewCell()
        {
            // Builds the cell's views from that XAML; without this call the cell shows nothing.
            InitializeComponent();
        }
    }
}
