/*
 * Defines a StackLayout whose layout comes from compiled XAML, loaded by the constructor. It
 * exposes one bindable boolean, HasLostConnection, which defaults to false and binds one-way.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalraLin.Core.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConnectivityBanner : StackLayout
    {
        public static readonly BindableProperty HasLostConnectionProperty = BindableProperty.Create(
            propertyName: "HasLostConnection",
            returnType: typeof(bool),
            declaringType: typeof(ConnectivityBanner),
            defaultValue: false,
            propertyChanged: null,
            defaultBindingMode: BindingMode.OneWay,
            validateValue: null,
            coerceValue: null);
        /// <summary>
        /// Wraps HasLostConnectionProperty so that code and bindings read and write the same stored
        /// value.
        /// </summary>
        public bool HasLostConnection
        {
            get { return (bool)GetValue(HasLostConnectionProperty); }
            set { SetValue(HasLostConnectionProperty, value); }
        }


        public ConnectivityBanner()
        {
            InitializeComponent();
        }
    }
}
