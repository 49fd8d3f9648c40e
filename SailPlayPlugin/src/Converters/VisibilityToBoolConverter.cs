/*
 * Converts between Visibility and bool in either direction. Inverted swaps which direction Convert
 * and ConvertBack take, and Not negates the boolean side of both mappings. A value of the wrong
 * type yields DependencyProperty.UnsetValue instead of throwing.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace SailPlayPlugin.Converters
{
    public class VisibilityToBoolConverter : IValueConverter
    {
        public bool Inverted { get; set; }

        /// <summary>
        /// Вывести противоположное значение
        /// </summary>
        public bool Not { get; set; }

        private object VisibilityToBool(object value)
        {
            if (value is Visibility val)
            {
                // Only Visible maps to true, while Hidden and Collapsed both map to false; Not
                // then flips the result by XOR.
                return (val == Visibility.Visible) ^ Not;
            }
            else
            {
                return DependencyProperty.UnsetValue;
            }
        }

        private object BoolToVisibility(object value)
        {
            if (value is bool val)
            {
                // The XOR binds before the conditional, so with Not set, true gives Collapsed and
                // false gives Visible; Hidden is never produced.
                return val ^ Not ? Visibility.Visible : Visibility.Collapsed;
            }
            else
            {
                return DependencyProperty.UnsetValue;
            }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !Inverted ? VisibilityToBool(value) : BoolToVisibility(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !Inverted ? BoolToVisibility(value) : VisibilityToBool(value);
        }
    }
}
