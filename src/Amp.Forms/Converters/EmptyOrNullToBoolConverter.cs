/*
 * Turns a bound value into a bool for bindings: HasValue tests whether the value has content, and
 * the Inverse flag flips the outcome.
 */
using System;
using System.Collections;
using System.Globalization;
using Xamarin.Forms;

namespace Amp.Forms.Converters
{
    // False for null, an empty string, an empty sequence and numeric zero; true otherwise. Inverse flips it.
    public class EmptyOrNullToBoolConverter : IValueConverter
    {
        public bool Inverse { get; set; }

        /// <summary>
        /// Using != against Inverse works as XOR, so with Inverse set an empty string gives true.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => HasValue(value) != Inverse;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();

        private static bool HasValue(object value)
        {
            switch (value)
            {
                case null:
                    return false;
                case string text:
                    return text.Length > 0;
                case IEnumerable sequence:
                    // Only the first element is probed, so a lazy sequence is not fully
                    // enumerated.
                    return sequence.GetEnumerator().MoveNext();
                // Enums report integral type codes, so they are excluded and fall through to true.
                // SByte through Decimal spans every numeric TypeCode, which leaves out char, bool
                // and DateTime.
                case IConvertible number when !(value is Enum) && number.GetTypeCode() >= TypeCode.SByte && number.GetTypeCode() <= TypeCode.Decimal:
                    // Converting to double lets one comparison cover every numeric type. Both 0.0m
                    // and -0.0 give false.
                    return System.Convert.ToDouble(number, CultureInfo.InvariantCulture) != 0;
                default:
                    return true;
            }
        }
    }
}
