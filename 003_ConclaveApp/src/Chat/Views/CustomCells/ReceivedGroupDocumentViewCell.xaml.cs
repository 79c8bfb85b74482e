/*
 * A Xamarin.Forms list cell whose layout comes from XAML compiled at build time.
 */
using ConclaveApp.Chat.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ConclaveApp.Chat.Views.CustomCells
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ReceivedGroupDocumentViewCell : ViewCell
	{
		public ReceivedGroupDocumentViewCell ()
		{
			// Builds the cell's views from the paired XAML; without this call the cell stays
			// empty.
			InitializeComponent ();
		}
	}
}
