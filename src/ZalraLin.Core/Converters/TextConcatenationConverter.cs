/*
 * Joins a sequence of strings into one text with a line break between items and none after the
 * last item.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Linq;
using Xamarin.Forms;

namespace ZalraLin.Core.Converters
{
    public class TextConcatenationConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var lines = (value as IEnumerable<string>).Safe().ToArray();
            // An empty sequence gives null rather than an empty string.
            if (!lines.Any())
            {
                return null;
            }
            var sb = new StringBuilder();
            // Every item except the last uses AppendLine, so ["a","b","c"] becomes "a", newline,
            // "b", newline, "c", with Environment.NewLine as the separator.
            for(var i = 0; i < lines.Length; i++)
            {
                if(i + 1 == lines.Length)
                {
                    sb.Append(lines[i]);
                }
                else
                {
                    sb.AppendLine(lines[i]);
                }
            }
            return sb.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
