/*
 * A Button subclass adding no members, so it behaves like a plain Button.
 */
namespace ConclaveApp.CustomRenderers.CustomButton
{
    public class BorderedButton : Xamarin.Forms.Button
    {
        public BorderedButton()
        {
        }
    }
}
