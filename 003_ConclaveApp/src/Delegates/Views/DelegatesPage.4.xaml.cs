using ConclaveApp.AppLocal;
using ConclaveApp.B2B.Delegates.Model;
using ConclaveApp.CommonUtilities;
using ConclaveApp.Delegates.Models;
using ConclaveApp.Helpers;
using ConclaveApp.MessageCenter.Models;
using ConclaveApp.MessageCenter.ViewModel;
using ConclaveApp.PagingLists;
using ConclaveApp.Polling.ViewModel;
using ConclaveApp.ProjectsOpportunities.Models;
using ConclaveApp.ProjectsOpportunities.View;
using ConclaveApp.Views;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ConclaveApp.Delegates.Views
{
    public partial class DelegatesPage : BaseContentPage
    {
    }
}
