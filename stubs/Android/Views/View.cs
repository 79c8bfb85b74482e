// Stand-in for Android.Views.View: a native view with click and long-click events; the host
// "touches" it through PerformClick/PerformLongClick.
using System;
using Android.Content;
using Android.Graphics.Drawables;

namespace Android.Views
{
    public class View
    {
        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public Drawable Background { get; private set; }

        public bool VerticalScrollBarEnabled { get; set; } = true;

        public event EventHandler Click;

        /// <summary>
        /// Here clickable just means a Click handler is attached; Android keeps a settable flag
        /// that buttons start with set.
        /// </summary>
        public bool Clickable => Click != null;

        public bool LongClickable => LongClick != null;

        public event EventHandler<LongClickEventArgs> LongClick;

        public void SetBackground(Drawable background)
        {
            Background = background;
        }

        public virtual bool PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            return Click != null;
        }

        public bool PerformLongClick()
        {
            var args = new LongClickEventArgs(true);
            LongClick?.Invoke(this, args);
            return LongClick != null && args.Handled;
        }

        public class LongClickEventArgs : EventArgs
        {
            public LongClickEventArgs(bool handled)
            {
                Handled = handled;
            }

            public bool Handled { get; set; }
        }
    }
}
