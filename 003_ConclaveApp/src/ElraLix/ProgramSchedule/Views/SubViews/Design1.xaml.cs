/*
 * A content view compiled from XAML that shows a Design1Model through data binding.
 */
using ConclaveApp.ProgramSchedule.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElraLix.ProgramSchedule.Views.SubViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Design1 : ContentView
    {
        public Design1(Design1Model design1Model)
        {
            InitializeComponent();
            // Set after InitializeComponent, so the markup's bindings resolve against this model.
            this.BindingContext = design1Model;
        }
    }
}
