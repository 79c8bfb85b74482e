/*
 * Shows two tabs, an opportunities list and a projects page, built from one ProjectOpportunitie
 * result. On the first appearance only a loading child is added, and it is handed AddTab as a
 * callback. AddTab then replaces that child with the two real tabs. A static reference to the
 * newest instance lets ChangeTabForSectorClick switch that page to its projects tab.
 */
using ConclaveApp.CustomRenderers;
using ConclaveApp.Helpers;
using ConclaveApp.ProjectsOpportunities.Models;
using ConclaveApp.ProjectsOpportunities.Views;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ConclaveApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProjectOpportunitiesTab : BaseTabbedPage
	{
		/// <summary>
		/// Set by the constructor so that OnAppearing adds the loading child once, not each time
		/// the page reappears.
		/// </summary>
		bool FirstTime;
		/// <summary>
		/// Points to the most recently constructed instance; ChangeTabForSectorClick acts on it.
		/// </summary>
		public static ProjectOpportunitiesTab OpportunitiesTab;
		readonly bool isSequenceReversed;
		readonly int? regId;
		public ProjectOpportunitiesTab():this(false)
		{

		}
		public ProjectOpportunitiesTab(bool IsSequenceReversed=false,int? RegId=null)
		{
			InitializeComponent();
			ToolbarItems.Clear();
			FirstTime =true;
			OpportunitiesTab = this;
			// Clears the sector selection held statically by ProjectsPage.
			ProjectsPage.Selected_SectorList = null;
			isSequenceReversed = IsSequenceReversed;
			regId = RegId;
		}
        protected override void OnAppearing()
        {
			if(FirstTime)
			{
				Children.Add(new TabbedLoadingPennal(AddTab));
				FirstTime = false;
			}
        }
        public void AddTab(ProjectOpportunitie projectOpportunitie)
		{
			// TabDetails[0] feeds the list tab and TabDetails[1] feeds the projects tab.
			if (projectOpportunitie.TabDetails != null && projectOpportunitie.TabDetails.Count>0)
			{
				Children.Clear();
				Children.Add(new Views.ProjectOpportunitiesList(projectOpportunitie.TabDetails[0]));
				Children.Add(new ProjectsOpportunities.Views.ProjectsPage(projectOpportunitie.TabDetails[1], projectOpportunitie.TabDetails[1].ShowContactDetail,regId));
				// When reversed, the projects tab is selected instead of the first tab.
				if(isSequenceReversed)
				{
					var projectsPage = Children[1] as ProjectsPage;
					CurrentPage = projectsPage;
				}
			}
		}
		/// <summary>
		/// Because this method is async void, callers cannot await it, and failures are only
		/// tracked in the catch below.
		/// </summary>
		public static async void ChangeTabForSectorClick()
		{
			try
			{
				ProjectsPage.CallFirstTime = false;
				// The cast gives null if the second child is not a ProjectsPage, and ResetList is
				// then skipped.
				var projectsPage = OpportunitiesTab.Children[1] as ProjectsPage;
				OpportunitiesTab.CurrentPage = projectsPage;
				if (projectsPage != null)
				{
					await projectsPage.ResetList().ConfigureAwait(false);
				}
			}
			catch(Exception ex)
			{
				ex.TrackError();	
			}
		}
	}
}
