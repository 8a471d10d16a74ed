/*
 * Gives any View a tap action through an attached Command. The first time a command is set, one
 * TapGestureRecognizer is added to the view's GestureRecognizers, and the view is flagged so it
 * never gets a second one. Views that are not View instances are ignored.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace ZalraLin.Core.Behaviors
{
    // On any View: a tap runs Command without a parameter.
    public static class ViewAttachedBehavior
    {
        public static readonly BindableProperty CommandProperty =
            BindableProperty.CreateAttached("Command", typeof(ICommand), typeof(ViewAttachedBehavior), null, propertyChanged: OnCommandChanged);

        public static ICommand GetCommand(BindableObject view) => (ICommand)view.GetValue(CommandProperty);

        public static void SetCommand(BindableObject view, ICommand value) => view.SetValue(CommandProperty, value);

        // Set once the view holds the tap recognizer, which runs whatever command the view holds at the tap.
        private static readonly BindableProperty HasTapProperty =
            BindableProperty.CreateAttached("HasTap", typeof(bool), typeof(ViewAttachedBehavior), false);

        private static void OnCommandChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // The flag check means replacing the command only changes what the existing recognizer
            // runs; no recognizer is added or removed.
            if (bindable is View view && !(bool)view.GetValue(HasTapProperty))
            {
                view.SetValue(HasTapProperty, true);
                view.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(() =>
                    {
                        var command = GetCommand(view);
                        // CanExecute receives null, the same argument Execute gets. If the command
                        // is later set to null, the recognizer stays in place but does nothing.
                        if (command != null && command.CanExecute(null))
                        {
                            command.Execute(null);
                        }
                    })
                });
            }
        }
    }
}
