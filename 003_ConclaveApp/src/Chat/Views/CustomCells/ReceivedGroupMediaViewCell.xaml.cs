/*
 * A list cell whose layout comes from its paired XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ConclaveApp.Chat.Views.CustomCells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReceivedGroupMediaViewCell : ViewCell
    {
        public ReceivedGroupMediaViewCell()
        {
            // Loads the XAML-defined content; without this call the cell has no view.
            InitializeComponent();
        }
    }
}
