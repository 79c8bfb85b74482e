/*
 * Two generic helpers: a typed GetValue that casts the stored value to T, and an Invoke that wraps
 * a plain value in EventArgs<T>.
 */
using ConclaveApp.CustomRenderers.CustomRadioButtonSample.Helper;
using System;
using Xamarin.Forms;

namespace ConclaveApp.CustomRenderers.CustomRadioButtonSample.Extensions
{
    public static class BindableObjectExtensions
    {
        /// <summary>
        /// Throws InvalidCastException when the stored value is not a T.
        /// </summary>
        public static T GetValue<T>(this BindableObject bindableObject, BindableProperty property) => (T)bindableObject.GetValue(property);

        /// <summary>
        /// Raises an EventArgs&lt;T&gt; event with a plain value.
        /// </summary>
        public static void Invoke<T>(this EventHandler<EventArgs<T>> handler, object sender, T value) => handler?.Invoke(sender, new EventArgs<T>(value));
    }
}
