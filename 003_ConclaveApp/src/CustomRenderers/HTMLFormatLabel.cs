using Xamarin.Forms;

namespace ConclaveApp.CustomRenderers
{
    /// <summary>
    /// A Label whose text is HTML; the platform renderer formats it.
    /// </summary>
    public class HTMLFormatLabel : Label
    {
    }
}
