/*
 * CornerRadius and BorderWidth are plain properties, so only OutlineColor can be bound or styled.
 * Changing either plain property raises no property-change notification.
 */
using Xamarin.Forms;

namespace ZalraLin.Core.Controls
{
    // A StackLayout with a rounded border, drawn by the platform renderer.
    public class StackLayoutWithBorder : StackLayout
    {
        public static readonly BindableProperty OutlineColorProperty = BindableProperty.Create(nameof(OutlineColor), typeof(Color), typeof(StackLayoutWithBorder), Color.Default);

        public float CornerRadius { get; set; }

        public float BorderWidth { get; set; }

        public Color OutlineColor
        {
            get => (Color)GetValue(OutlineColorProperty);
            set => SetValue(OutlineColorProperty, value);
        }
    }
}
