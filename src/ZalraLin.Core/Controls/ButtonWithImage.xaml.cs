/*
 * Exposes NavigationCommand, Image, Text and ButtonStyle as bindable properties on an
 * AbsoluteLayout whose content comes from the compiled XAML. The constructor sets the
 * NavigationButton element's BindingContext to the control itself, so bindings inside that element
 * read these properties rather than the page's view model. None of the properties has a change
 * callback. Their values reach the visuals only through those bindings.
 */
using System.Windows.Input;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalraLin.Core.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ButtonWithImage : AbsoluteLayout
    {
        public static readonly BindableProperty NavigationCommandProperty = BindableProperty.Create(nameof(NavigationCommand), typeof(ICommand), typeof(ButtonWithImage), propertyChanged: null);

        public static readonly BindableProperty ImageProperty = BindableProperty.Create(nameof(Image), typeof(string), typeof(ButtonWithImage), propertyChanged: null);

        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(ButtonWithImage), propertyChanged: null);

        public static readonly BindableProperty ButtonStyleProperty = BindableProperty.Create(nameof(ButtonStyle), typeof(Style), typeof(ButtonWithImage), propertyChanged: null);

        public ICommand NavigationCommand
        {
            get => (ICommand)GetValue(NavigationCommandProperty);
            set => SetValue(NavigationCommandProperty, value);
        }

        public string Image
        {
            get => GetValue(ImageProperty) as string;
            set => SetValue(ImageProperty, value);
        }

        public string Text
        {
            get => GetValue(TextProperty) as string;
            set => SetValue(TextProperty, value);
        }

        public Style ButtonStyle
        {
            get => GetValue(ButtonStyleProperty) as Style;
            set => SetValue(ButtonStyleProperty, value);
        }

        public ButtonWithImage()
        {
            InitializeComponent();

            // This runs after InitializeComponent because NavigationButton exists only once the
            // XAML has loaded. The layout's own BindingContext stays inherited from its parent.
            NavigationButton.BindingContext = this;
        }
    }
}
