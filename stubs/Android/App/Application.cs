// Stand-in for Android.App.Application: the app object Android creates before any activity.
using System;
using Android.Runtime;

namespace Android.App
{
    public class Application : Android.Content.Context
    {
        public Application()
        {
            Context = this;
        }

        public Application(IntPtr javaReference, JniHandleOwnership transfer) : this()
        {
        }

        /// <summary>
        /// The application's context.
        /// </summary>
        public static Android.Content.Context Context { get; private set; }

        public virtual void OnCreate()
        {
        }
    }
}
