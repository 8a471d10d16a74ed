/*
 * A StackLayout with no spacing that shows a title label above a value label. Each label is styled
 * from an application resource and bound to this control's Title or Value. The protected
 * constructor lets a subclass pick other style keys and change orientation, as SitesControl does
 * with its horizontal row.
 */
using Xamarin.Forms;

namespace ZalraLin.Core.Controls
{
    // Like LabelWithTitleAndLink, without the link.
    public class LabelWithTitle : StackLayout
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(LabelWithTitle), string.Empty);
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(string), typeof(LabelWithTitle), string.Empty);

        /// <summary>
        /// Default style keys. Both must exist in Application.Current.Resources before
        /// construction.
        /// </summary>
        public LabelWithTitle() : this("LightGreyTitleLabel", "MediumTitleLabel")
        {
        }

        protected LabelWithTitle(string titleStyle, string valueStyle)
        {
            Spacing = 0;
            Children.Add(CreateLabel(titleStyle, nameof(Title)));
            Children.Add(CreateLabel(valueStyle, nameof(Value)));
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
            // The source is this control, so the labels follow Title and Value. Both default to
            // empty strings, so an unset label shows nothing.
            label.SetBinding(Label.TextProperty, new Binding(path, source: this));
            return label;
        }
    }
}
