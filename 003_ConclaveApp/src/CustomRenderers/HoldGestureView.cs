/*
 * Holds two bindable commands and two events. Each Func raises its event, then runs the matching
 * command if it allows the row's BindingContext.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace ConclaveApp.CustomRenderers
{
    /// <summary>
    /// A Grid that reports a tap and a long press (the platform renderer calls ItemTappedFunc and
    /// LongClickedFunc). Each raises its event and runs its command with the row's BindingContext.
    /// </summary>
    public class HoldGestureView : Grid
    {
        public static readonly BindableProperty ItemClickedCommandProperty =
            BindableProperty.Create(nameof(ItemClickedCommand), typeof(ICommand), typeof(HoldGestureView));

        public static readonly BindableProperty LongClickedCommandProperty =
            BindableProperty.Create(nameof(LongClickedCommand), typeof(ICommand), typeof(HoldGestureView));

        public ICommand ItemClickedCommand
        {
            get => (ICommand)GetValue(ItemClickedCommandProperty);
            set => SetValue(ItemClickedCommandProperty, value);
        }

        public ICommand LongClickedCommand
        {
            get => (ICommand)GetValue(LongClickedCommandProperty);
            set => SetValue(LongClickedCommandProperty, value);
        }

        public event EventHandler<SelectedItemChangedEventArgs> ItemTapped;

        public event EventHandler<SelectedItemChangedEventArgs> LongClicked;

        public void ItemTappedFunc()
        {
            // -1 because there is no list position to report.
            ItemTapped?.Invoke(this, new SelectedItemChangedEventArgs(BindingContext, -1));
            // A null command, or one whose CanExecute is false for this context, is skipped; the
            // event has already been raised.
            if (ItemClickedCommand?.CanExecute(BindingContext) == true)
                ItemClickedCommand.Execute(BindingContext);
        }

        public void LongClickedFunc()
        {
            LongClicked?.Invoke(this, new SelectedItemChangedEventArgs(BindingContext, -1));
            if (LongClickedCommand?.CanExecute(BindingContext) == true)
                LongClickedCommand.Execute(BindingContext);
        }
    }
}
