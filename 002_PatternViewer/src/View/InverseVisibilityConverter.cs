/*
 * Value converter for one-way bindings that flips a Visibility value. Values that are neither
 * visible nor hidden or collapsed pass through unchanged, and converting back throws
 * NotSupportedException.
 */
using System;
using System.Windows;

namespace PatternViewer.View
{
    // turns a visible value into hidden and a hidden or collapsed value into visible
    public class InverseVisibilityConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returning UnsetValue makes the binding fall back as though it had no value, rather
            // than raising an error.
            if (!targetType.IsAssignableFrom(typeof(Visibility)) && !value.GetType().IsAssignableFrom(typeof(Visibility)))
                return DependencyProperty.UnsetValue;

            switch ((Visibility)value)
            {
                case Visibility.Hidden:
                case Visibility.Collapsed:
                    return Visibility.Visible;
                case Visibility.Visible:
                    return Visibility.Hidden;
                default:
                    return (Visibility)value;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
