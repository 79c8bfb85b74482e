// Stand-in for Android.Content.Intent: an action or an activity class, extras, data and flags.
using System;
using Android.OS;

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x1,
        ClearTop = 0x4000000,
        NewTask = 0x10000000,
        SingleTop = 0x20000000
    }

    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";

        readonly Bundle extras = new Bundle();

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        /// <summary>
        /// packageContext is ignored; Android takes the component's package from it.
        /// </summary>
        public Intent(Context packageContext, Type type)
        {
            ComponentType = type;
        }

        public string Action { get; set; }

        /// <summary>
        /// The activity class this intent starts (null for an action).
        /// </summary>
        public Type ComponentType { get; set; }

        public Android.Net.Uri Data { get; private set; }

        public string Type { get; private set; }

        public ActivityFlags Flags { get; set; }

        /// <summary>
        /// Null when the intent carries no extras, as on Android.
        /// </summary>
        public Bundle Extras => extras.IsEmpty ? null : extras;

        public Intent PutExtra(string name, string value)
        {
            extras.Put(name, value);
            return this;
        }

        public Intent PutExtra(string name, long value)
        {
            extras.Put(name, value);
            return this;
        }

        public long GetLongExtra(string name, long defaultValue)
        {
            var value = extras.Get(name);
            // A string extra is parsed to a number here; Android returns defaultValue for an extra
            // of another type.
            return value == null ? defaultValue : Convert.ToInt64(value);
        }

        public Intent SetDataAndType(Android.Net.Uri data, string type)
        {
            Data = data;
            Type = type;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }
    }
}
