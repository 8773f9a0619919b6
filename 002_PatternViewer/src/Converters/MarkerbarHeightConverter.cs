/*
 * Converts an integer multiplier into a label such as "4x" and parses the label back. Only the
 * powers of two from 1 to 64 are recognised.
 */
using System;
using System.Windows.Data;

namespace PatternViewer.Converters
{
    public class MarkerbarHeightConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // For example, 8 becomes "8x". Any int is formatted this way, including values that
            // ConvertBack does not recognise.
            return ((int)value).ToString() + "x";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string str = (string)value;
            int i = 0;

            // A label outside the listed ones leaves i at 0, so "3x" and "x" both convert back to
            // 0 instead of throwing.
            switch (str)
            {
                case "1x":
                    i = 1;
                    break;
                case "2x":
                    i = 2;
                    break;
                case "4x":
                    i = 4;
                    break;
                case "8x":
                    i = 8;
                    break;
                case "16x":
                    i = 16;
                    break;
                case "32x":
                    i = 32;
                    break;
                case "64x":
                    i = 64;
                    break;
            }

            return i;
        }
    }
}
