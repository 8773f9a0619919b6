/*
 * Maps a double to one of two brushes for a one-way WPF binding, with zero and positive values
 * taking PositiveColor and negative values taking NegativeColor.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;
namespace PatternViewer.View.Converters
{
    [ValueConversion(typeof(double), typeof(Brush))]
    public class PositiveNumberToColorConverter : IValueConverter
    {
        public Brush PositiveColor
        {
            get;
            set;
        }
        public Brush NegativeColor
        {
            get;
            set;
        }
        
        // Convert Double to Brush
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {

            // The value is unboxed directly as a double, and the comparison is inclusive, so 0 and
            // -0.0 both give PositiveColor while -0.5 gives NegativeColor.
            if ((double)value >= 0)
                return PositiveColor;
            else
                return NegativeColor;
        }
        // No need to implement converting back on a one-way binding
        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
