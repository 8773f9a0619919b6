using System;
using System.Windows.Data;
using PatternViewer.Model;
using System.Windows;
using PatternViewer.Model.Exp;

namespace PatternViewer.Converters
{
    public class ExpressionTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A value of any other type returns UnsetValue rather than throwing.
            if (!value.GetType().IsAssignableFrom(typeof(ExpType)))
            {
                return DependencyProperty.UnsetValue;
            }

            // List positions are 0 Exp, 1 Wyz, 2 Gin; ConvertBack must keep the same order.
            switch ((ExpType)value)
            {
                case ExpType.Exp:
                    return 0;
                case ExpType.Wyz:
                    return 1;
                case ExpType.Gin:
                    return 2;
            }

            throw (new Exception("Unknown Expression Type"));
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int sel = (int)value;

            switch (sel)
            {
                case 0:
                    return ExpType.Exp;
                case 1:
                    return ExpType.Wyz;
                case 2:
                    return ExpType.Gin;
            }

            throw (new Exception("Unknown Expression Type"));
        }
    }
}
