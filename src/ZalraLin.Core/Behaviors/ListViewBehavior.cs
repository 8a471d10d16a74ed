/*
 * Setting the attached property on a ListView subscribes one shared static handler. On each tap,
 * that handler reads the command back from the tapped list, so rebinding the command needs no new
 * subscription.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace ZalraLin.Core.Behaviors
{
    // On a ListView: a tapped item runs Command with that item, then the selection is cleared.
    public static class ListViewBehavior
    {
        public static readonly BindableProperty CommandProperty =
            BindableProperty.CreateAttached("Command", typeof(ICommand), typeof(ListViewBehavior), null, propertyChanged: OnCommandChanged);

        public static ICommand GetCommand(BindableObject view) => (ICommand)view.GetValue(CommandProperty);

        public static void SetCommand(BindableObject view, ICommand value) => view.SetValue(CommandProperty, value);

        private static void OnCommandChanged(BindableObject view, object oldValue, object newValue)
        {
            if (view is ListView listView)
            {
                // Removing before adding keeps a single subscription, however many times the
                // command changes, including to null.
                listView.ItemTapped -= OnItemTapped;
                listView.ItemTapped += OnItemTapped;
            }
        }

        private static void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            var listView = (ListView)sender;
            var command = GetCommand(listView);
            if (command != null && command.CanExecute(e.Item))
            {
                command.Execute(e.Item);
            }

            // Cleared even when no command ran, so no row stays highlighted after a tap.
            listView.SelectedItem = null;
        }
    }
}
