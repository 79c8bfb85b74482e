using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ConclaveApp.Chat.Views.CustomCells
{
    /// <summary>
    /// A centred notice in a conversation, such as the one shown when it is empty.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimeNotationCell : ViewCell
    {
        public TimeNotationCell()
        {
            InitializeComponent();
        }
    }
}
