/*
 * Maps each ColumnInfo.ColumnType value to an integer list position and back, so a binding can
 * show a column type as a selected index. Convert returns DependencyProperty.UnsetValue for a
 * value of another type, which makes the binding fall back to its default. Both directions throw
 * for an enum value or index outside the three mapped cases.
 */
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
            // The value must be non-null because GetType is called on it, and only a boxed
            // ColumnType passes this check.
            if (!value.GetType().IsAssignableFrom(typeof(ColumnInfo.ColumnType)))
            {
                return DependencyProperty.UnsetValue;
            }

            switch ((ColumnInfo.ColumnType)value)
            {
                case ColumnInfo.ColumnType.Fixed:
                    return 0;
                case ColumnInfo.ColumnType.PreRegEx:
                    return 1;
                case ColumnInfo.ColumnType.PostRegEx:
                    return 2;
            }

            throw (new Exception("Unknown Column Type"));
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The unboxing cast needs a boxed int, and any other type throws InvalidCastException
            // before the switch runs.
            int sel = (int)value;

            // Indices map to list positions: 0 Fixed, 1 PreRegEx, 2 PostRegEx; any other index
            // throws.
            switch (sel)
            {
                case 0:
                    return ColumnInfo.ColumnType.Fixed;
                case 1:
                    return ColumnInfo.ColumnType.PreRegEx;
                case 2:
                    return ColumnInfo.ColumnType.PostRegEx;
            }

            throw (new Exception("Unknown Column Type"));
        }
    }
}
