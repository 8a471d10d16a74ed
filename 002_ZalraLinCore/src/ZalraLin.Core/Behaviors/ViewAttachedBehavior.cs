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

        private static void OnCommandChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (oldValue == null && bindable is View view)
            {
                view.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(() =>
                    {
                        var command = GetCommand(view);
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
