using ConclaveApp.Helpers;
using ConclaveApp.CustomRenderers;
using ConclaveApp.ProjectsOpportunities.ImageStorageV2.DataAccess;
using ConclaveApp.ProjectsOpportunities.ImageStorageV2.Utilities;
using ConclaveApp.ProjectsOpportunities.ViewModels;
using Newtonsoft.Json;
using PagingList;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ConclaveApp.ProjectsOpportunities.Model;
using Xamarin.Essentials;
using Plugin.FilePicker;
#pragma warning disable CS0618 // Type or member is obsolete
namespace ConclaveApp.ProjectsOpportunities.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProjectsPage : BaseContentPage
    {
        public ProjectsPage()
        {
            InitializeComponent();
        }
        #region Sector
        private async void btnSectorApply_Clicked(object sender, EventArgs e)
        {
            try
            {
                AppCenterMethods.TrackEvent("FinishButton_clicked", "Isfrompage", "ProjectsOpportunities_ProjectsPage_btnSectorApply_Clicked");

                if (ProjectsPage.Selected_SectorList == null)
                {
                    return;
                }
                IsSectorOpen = true;
				Task.Delay(200);
                string name = string.Join(",", Selected_SectorList.Where(x => x.IsChecked == true).Select(x => x.Sector_Name).ToList());
                IsSectorOpen = false;
                if (name == "" || name == string.Empty || name == null)
                {
                    ((VisualElement)CrossImgSec).IsVisible = false;
                    SelectAllCheckBox_Sector.IsChecked = false;
                    ((VisualElement)DropdownSec).IsVisible = true;
                    return;
                }
                else
                {
                    ((VisualElement)CrossImgSec).IsVisible = true;
                    ((VisualElement)DropdownSec).IsVisible = false;
                }
                EntSearchSector.Text = "";
                popuplists.ItemsSource = null;
                ProjectsPage.SearchModelSectorList = Selected_SectorList;
                Sectortxt.Text = name;
                MainList.StartLoadingDataAsync().ConfigureAwait(false);

            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex, "btnSectorApply_Clicked", AppConstant.GetFilePath, AppConstant.GetLineNumber);
                return;
            }
        }
        bool IsSectorOpen = false;
        private async void TapGestureRecognizer_Tapped_9(object sender, EventArgs e)
        {
            try
            {
                ((VisualElement)CrossImgSec).IsVisible = false;
                SelectAllCheckBox_Sector.IsChecked = false;
                ((VisualElement)DropdownSec).IsVisible = true;
                (EntSearchSector).Text = "";
                popuplists.ItemsSource = null;
                ApplyCheckSector(false);
                Sectortxt.Text = "Select sector";
                ProjectsPage.Selected_SectorList = null;
                MainList.ResetList();
                MainList.StartLoadingDataAsync().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                ConclaveApp.Helpers.AppCenterMethods.TrackError(ex, "TapGestureRecognizer_Tapped_9", AppConstant.GetFilePath, AppConstant.GetLineNumber);
                return;
            }
        }
        #endregion Sector
    }
}
#pragma warning restore CS0618 // Type or member is obsolete
