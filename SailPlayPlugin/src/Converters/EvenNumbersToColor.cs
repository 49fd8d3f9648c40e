/*
 * Maps an integer to one of two near-white brushes by parity, giving alternating backgrounds;
 * converting back is not supported and yields null.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace SailPlayPlugin.Converters
{
    public class EvenNumbersToColor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unboxes value as int, so a null or non-int value throws; a negative odd number gives
            // -1 here and still counts as odd.
            var isEven = ((int)value % 2) is 0;
            SolidColorBrush even = new SolidColorBrush(Color.FromRgb(237, 237, 237));
            SolidColorBrush odd = new SolidColorBrush(Color.FromRgb(254, 254, 254));
            return isEven ? even : odd;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
