using System;
using System.Windows.Data;
using PatternViewer.Model;
using System.Windows;

namespace PatternViewer.Converters
{
    public class ColumnTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Values that are not a ColumnInfo.ColumnType give UnsetValue, so the binding falls
            // back instead of failing.
            if (!value.GetType().IsAssignableFrom(typeof(ColumnInfo.ColumnType)))
            {
                return DependencyProperty.UnsetValue;
            }

            ColumnInfo.ColumnType colType = (ColumnInfo.ColumnType)value;
            // Calculated has no list index here, so it reaches the exception below even though
            // ConvertBack can produce it from index 3.
            switch (colType)
            {
                case ColumnInfo.ColumnType.Exp:
                    return 0;
                case ColumnInfo.ColumnType.Virtual:
                    return 1;
                case ColumnInfo.ColumnType.ML:
                    return 2;
            }

            throw (new Exception("Unknown Column Type"));
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int sel = (int)value;

            // Indices map to list positions: 0 Exp, 1 Virtual, 2 ML, 3 Calculated; any other index
            // throws.
            switch (sel)
            {
                case 0:
                    return ColumnInfo.ColumnType.Exp;
                case 1:
                    return ColumnInfo.ColumnType.Virtual;
                case 2:
                    return ColumnInfo.ColumnType.ML;
                case 3:
                    return ColumnInfo.ColumnType.Calculated;
            }

            throw (new Exception("Unknown Column Type"));
        }
    }
}
