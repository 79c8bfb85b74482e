/*
 * Platform service that sets the tab bar's background colour and its selected item colour.
 */
using Xamarin.Forms;

namespace ConclaveApp.Interfaces
{
    public interface ISetCustomStyles
    {
        void SetTabBarBackgroundColor(Color selectedItemColor, Color BackGroundColor);
    }
}
