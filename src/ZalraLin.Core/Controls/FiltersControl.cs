/*
 * Wraps a single Button whose Text, Command and CommandParameter are bound to this control's own
 * bindable properties, so consumers bind the control and the inner button follows. Every
 * IsSelected change re-runs UpdateStyle. The constructor also runs it once, so a new pill starts
 * in the unselected style.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace ZalraLin.Core.Controls
{
    // A filter pill: the App styles SelectedFilterButton / UnselectedFilterButton follow IsSelected; a tap runs Command with CommandParameter.
    public class FiltersControl : ContentView
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(FiltersControl), null);
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(FiltersControl), null);
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(FiltersControl), null);
        public static readonly BindableProperty IsSelectedProperty = BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(FiltersControl), false,
            propertyChanged: (b, o, n) => ((FiltersControl)b).UpdateStyle());

        private readonly Button _button = new Button();

        public FiltersControl()
        {
            HorizontalOptions = LayoutOptions.Start;
            // These bindings use the control itself as their source, not its BindingContext, so
            // they follow the control's properties whatever context the page sets.
            _button.SetBinding(Button.TextProperty, new Binding(nameof(Text), source: this));
            _button.SetBinding(Button.CommandProperty, new Binding(nameof(Command), source: this));
            _button.SetBinding(Button.CommandParameterProperty, new Binding(nameof(CommandParameter), source: this));
            Content = _button;
            // Requires Application.Current and its resources to exist when the control is
            // constructed.
            UpdateStyle();
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        // The clear "x" of the search-request pill.
        public bool ShowRightImage
        {
            get => _button.ImageSource != null;
            // Not bindable. Setting true loads the "close" image file and setting false removes
            // it. The getter reads true whenever the button has any image.
            set => _button.ImageSource = value ? ImageSource.FromFile("close") : null;
        }

        public LineBreakMode LineBreakMode { get; set; }

        private void UpdateStyle()
        {
            _button.Style = (Style)Application.Current.Resources[IsSelected ? "SelectedFilterButton" : "UnselectedFilterButton"];
        }
    }
}
