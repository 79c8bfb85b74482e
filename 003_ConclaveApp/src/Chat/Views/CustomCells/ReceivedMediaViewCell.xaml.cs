/*
 * Code-behind for a list cell whose layout comes from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ConclaveApp.Chat.Views.CustomCells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReceivedMediaViewCell : ViewCell
    {
        public ReceivedMediaViewCell()
        {
            // Builds the views declared in the XAML; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
