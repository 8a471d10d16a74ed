/*
 * Turns a base64 string into an image source for Xamarin.Forms bindings. An empty or null string
 * yields an empty string instead of an image, and converting back is not supported.
 */
using System;
using System.Globalization;
using System.IO;
using Xamarin.Forms;

namespace ZalraLin.Core.Converters
{
    public class Base64StringToImageConverter : IValueConverter
    {
        /// <summary>
        /// The bytes are decoded inside the stream factory, so a malformed string fails only when
        /// the image actually opens its stream, not during Convert.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var imageBase64 = (string) value;

            if (string.IsNullOrEmpty(imageBase64))
            {
                return string.Empty;
            }

            return ImageSource.FromStream(() => new MemoryStream(System.Convert.FromBase64String(imageBase64)));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
