/*
 * Inverts the color of a bound Brush. Convert(object...) takes the brush's ToString text, which
 * must be nine characters in the form #AARRGGBB. It keeps the alpha pair, flips the red, green and
 * blue pairs byte by byte, and returns the new hex string. Values that aren't brushes give null,
 * and ConvertBack always throws.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace PatternViewer.Converters {
    public class InverseBrushConverter : IValueConverter {
        private static int GetColorValue(char[] charValue) {
            string s = new string(charValue);
            return Int32.Parse(s, System.Globalization.NumberStyles.HexNumber);
        }

        private static string InverseColor(char[] charValue) {
            int v = GetColorValue(charValue);
            // XOR with 0xFF flips every bit of one channel, e.g. 3C (60) becomes C3 (195); X2
            // keeps a leading zero, so 0F stays two characters.
            v ^= 0xFF;
            return v.ToString("X2");
        }

        private static string Convert(string color) {
            // Any other length, including #RRGGBB without alpha, throws instead of returning null.
            if (color.Length != 9) {
                throw new Exception("Invalid color:" + color);
            }

            char[] chars = color.ToCharArray();
            char[] a = new char[] { chars[1], chars[2] };
            char[] r = new char[] { chars[3], chars[4] };
            char[] g = new char[] { chars[5], chars[6] };
            char[] b = new char[] { chars[7], chars[8] };
            string newColor = "#";
            newColor += new string(a);
            newColor += InverseColor(r);
            newColor += InverseColor(g);
            newColor += InverseColor(b);
            return newColor;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            if (value is Brush) {
                string color = value.ToString();
                return Convert(color);
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            throw new NotImplementedException();
        }
    }
}
