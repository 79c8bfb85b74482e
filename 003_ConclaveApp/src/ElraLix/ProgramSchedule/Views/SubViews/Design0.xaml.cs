/*
 * Shows a Design0Model in a XAML-compiled view whose bindings read from the model passed in.
 */
using ConclaveApp.ProgramSchedule.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElraLix.ProgramSchedule.Views.SubViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Design0 : ContentView
    {
        public Design0(Design0Model design0Model)
        {
            InitializeComponent();

            // Child controls inherit this context, so their XAML bindings resolve against this
            // model.
            BindingContext = design0Model;
        }
    }
}
