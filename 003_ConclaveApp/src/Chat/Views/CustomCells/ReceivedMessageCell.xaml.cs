/*
 * The constructor only builds the compiled XAML view, whose labels bind once to Message and Time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ConclaveApp.Chat.Views.CustomCells
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ReceivedMessageCell : ViewCell
	{
		public ReceivedMessageCell()
		{
			InitializeComponent();
		}
	}
}
