/*
 * Event argument carrying one value that only its constructor sets, such as a new checked state.
 */
namespace ConclaveApp.CustomRenderers.CustomRadioButtonSample.Helper
{
    public class EventArgs<T> : System.EventArgs
    {
        public EventArgs(T value)
        {
            Value = value;
        }

        public T Value
        {
            get;
            private set;
        }
    }
}
