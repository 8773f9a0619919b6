/*
 * Maps each ExpType value to an integer list position and back, following the same scheme as the
 * column-type converter. A value of another type gives DependencyProperty.UnsetValue so the
 * binding uses its fallback, and an unmapped enum value or index throws.
 */
using System;
using System.Windows.Data;
using PatternViewer.Model;
using System.Windows;
using static PatternViewer.Model.Exp;

namespace PatternViewer.Converters
{
    public class ExpressionTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // GetType is called on the value, so it must be non-null, and only a boxed ExpType
            // gets past this check.
            if (!value.GetType().IsAssignableFrom(typeof(ExpType)))
            {
                return DependencyProperty.UnsetValue;
            }

            // List positions are 0 Text, 1 WildCard, 2 RegularExpression; ConvertBack must keep
            // the same order.
            switch ((ExpType)value)
            {
                case ExpType.Text:
                    return 0;
                case ExpType.WildCard:
                    return 1;
                case ExpType.RegularExpression:
                    return 2;
            }

            throw (new Exception("Unknown Expression Type"));
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The cast only succeeds on a boxed int; for example, a boxed long throws
            // InvalidCastException here.
            int sel = (int)value;

            switch (sel)
            {
                case 0:
                    return ExpType.Text;
                case 1:
                    return ExpType.WildCard;
                case 2:
                    return ExpType.RegularExpression;
            }

            throw (new Exception("Unknown Expression Type"));
        }
    }
}
