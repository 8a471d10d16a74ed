using Xamarin.Forms;

namespace ZalraLin.Core.Controls
{
    // One line of the camping's sites: a title and its number, side by side.
    public class SitesControl : StackLayout
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(SitesControl), null);
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(string), typeof(SitesControl), null);

        public SitesControl()
        {
            Orientation = StackOrientation.Horizontal;
            Spacing = 0;
            Children.Add(CreateLabel("GreyHeadlineLabel", nameof(Title)));
            Children.Add(CreateLabel("GreenHeadlineLabel", nameof(Value)));
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public string Value
        {
            get => (string)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        private Label CreateLabel(string style, string path)
        {
            var label = new Label { Style = (Style)Application.Current.Resources[style], HorizontalOptions = LayoutOptions.Start };
            label.SetBinding(Label.TextProperty, new Binding(path, source: this));
            return label;
        }
    }
}
