/*
 * Turns a column Id string into its ColumnInfo by looking it up in one static ColumnSet, and turns
 * a ColumnInfo back into its Id.
 */
using System;
using System.Windows.Data;
using PatternViewer.Model;

namespace PatternViewer.Converters
{
    public class FindColumnConverter : IValueConverter
    {
        /// <summary>
        /// Every instance shares this set, and it has to be assigned before any binding converts a
        /// value, otherwise Convert throws.
        /// </summary>
        public static ColumnSet colSet;

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (colSet == null)
            {
                throw (new Exception("ColSet is null"));
            }

            // The bound value has to be a string or null, and any other type throws
            // InvalidCastException.
            string id = (string)value;

            return colSet.GetColumn(id);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The reverse direction yields the column's Id, the key that Convert looked up.
            ColumnInfo ci = (ColumnInfo)value;

            return ci.Id;
        }
    }

}
