using ConclaveApp.ProjectsOpportunities.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ConclaveApp.ProjectsOpportunities.Views
{
    /// <summary>
    /// All fields of one project; the contact block only when the tab shows contact details.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProjectsDetailsPage : ContentPage
    {
        public ProjectsDetailsPage(ProjectDetail projectDetail, bool showContactDetail)
        {
            InitializeComponent();
            BindingContext = projectDetail;
            ContactDetail.IsVisible = showContactDetail;
        }
    }
}
