/*
 * Editor subclass with no members of its own; behaves as Editor.
 */
using Xamarin.Forms;

namespace ConclaveApp.CustomRenderers
{
    public class CustomMaxHeightEditor : Editor
    {
    }
}
