using Rg.Plugins.Popup.Extensions;
using ConclaveApp.Models;
using ConclaveApp.PopUps;
using ConclaveApp.SingletonClasses;
using ConclaveApp.Views;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ConclaveApp.ViewModels;
using Plugin.Media.Abstractions;
using Plugin.Media;
using Plugin.FilePicker.Abstractions;
using Plugin.FilePicker;
using System.Net.Http.Headers;
using Xamarin.Forms.PlatformConfiguration.TizenSpecific;
using ConclaveApp.Helpers;
using ConclaveApp.MiscFiles;
using System.Net.Http;
using PriroVanAPI.Models.Request;
using PagingList;
using PriroVanAPI.Models.Response;
using Plugin.Permissions.Abstractions;
using Plugin.Permissions;
using Plugin.FirebasePushNotification;
using Newtonsoft.Json;

namespace ConclaveApp.ProjectsOpportunities.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProjectsPage : BaseContentPage
    {
        /// <summary>
        /// Starts as an empty list rather than null, so code that reads it before anything is added
        /// sees zero items instead of throwing.
        /// </summary>
        List<ListModel> ListMasterData = new List<ListModel>();




        


    }


}
