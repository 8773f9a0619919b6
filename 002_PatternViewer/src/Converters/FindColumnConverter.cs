using System;
using System.Windows.Data;
using PatternViewer.Model;

namespace PatternViewer.Converters
{
    public class FindColumnConverter : IValueConverter
    {
        /// <summary>
        /// Must be assigned before any binding uses this converter; Convert throws otherwise.
        /// </summary>
        public static ColumnSet colSet;

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (colSet == null)
            {
                throw (new Exception("ColSet is null"));
            }

            string name = (string)value;

            return colSet.GetColumn(name);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The reverse direction yields the column's Id, not the name that Convert looked up.
            ColumnInfo ci = (ColumnInfo)value;

            return ci.Id;
        }
    }

}
