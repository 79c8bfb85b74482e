/*
 * Entry subclass with no members of its own; behaves as Entry.
 */
using Xamarin.Forms;

namespace ConclaveApp.CustomRenderers
{
    public class EntryWithoutLine:Entry
    {
    }
}
