/*
 * Turns a bound value into the count of its non-whitespace characters; ConvertBack always returns
 * an empty string.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace SailPlayPlugin.Converters
{
    public class StringtoLengthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or non-string value is treated as empty and gives 0, and "a b " gives 2.
            return (value as string ?? string.Empty).Where(i => !char.IsWhiteSpace(i)).Count();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.Empty;
        }
    }
}
