/*
 * Xamarin.Forms content view whose XAML layout displays a Design2Model passed in at construction.
 */
using ConclaveApp.ProgramSchedule.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElraLix.ProgramSchedule.Views.SubViews
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Design2 : ContentView
	{
		public Design2(Design2Model design2Model)
		{
			InitializeComponent();
 
			// Assigned after InitializeComponent has built the XAML elements, so their bindings
			// resolve against this model.
			BindingContext = design2Model;
		}
	}
}
