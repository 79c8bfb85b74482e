/*
 * Shows a contact's profile and, when asked, a switch that blocks or unblocks that contact for
 * chat. The constructor stores the contact id and whether the block panel is shown. LoadDataAsync
 * fetches the profile and, when the panel is shown, the block status concurrently, then binds the
 * profile to the grid. Toggling the switch calls the shared block helper and writes its returned
 * state back to the switch.
 */
using ConclaveApp.BusinessLogic;
using ConclaveApp.Helpers;
using ConclaveApp.Models;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ConclaveApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfilePage : BaseContentPage
    {
        readonly bool showBlock;
        ProfileDetails Profile;
        readonly int ContactID;
        public ProfilePage(int ContactId,bool ShowBlock = false)
        {
            InitializeComponent();
            ContactID = ContactId;
            showBlock = ShowBlock;
            // The block panel stays hidden unless the caller passes true.
            BlockFrame.IsVisible = showBlock;
        }

        protected override async Task LoadDataAsync()
        {
            try
            {
                Indicator.IsVisible = true;
               
                var ProfileTask = ApiCalls.GetProfileDetails(ContactID);
               
                if (showBlock)
                {
                    var BlockStatusTask = Chat.ApiCalls.GetBlockStatus(ContactID.ToString());
                    await Task.WhenAll(BlockStatusTask, ProfileTask);
                    blockStatusSwitch.IsToggled = await BlockStatusTask;
                    // The handler is attached only after the fetched status is set, so showing the
                    // current status sends no block request.
                    blockStatusSwitch.Toggled += Switch_Toggled;
                }
                Profile = await ProfileTask;
                // A null profile leaves the grid's binding context unchanged.
                if (Profile != null)
                {
                    MainGrid.BindingContext = Profile;
                }
            }
            catch (Exception ex)
            {
                ex.TrackError();
            }
            finally
            {
                Indicator.IsVisible = false;
            }
        }

        private async void Switch_Toggled(object sender, ToggledEventArgs e)
        {
            try
            {
                var result = await GeneralMethods.BlockUserForChatAsync(this, Profile.Name, ContactID.ToString(), e.Value, Indicator);
                // Detached meanwhile, so turning the switch back after a cancelled block sends nothing.
                blockStatusSwitch.Toggled -= Switch_Toggled;
                blockStatusSwitch.IsToggled = result;
                blockStatusSwitch.Toggled += Switch_Toggled;
            }
            catch (Exception ex)
            {
                ex.TrackError();
            }
            finally
            {
                // Hides the indicator after success or failure.
                Indicator.IsVisible = false;
            }
        }
    }
}
