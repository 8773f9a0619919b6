// Stand-in for the Xceed DataGrid for WPF, written from the program's use of it: scroll viewer, theme and its converter.
using System.ComponentModel;
using System.Globalization;
using System.Windows.Controls;

namespace Xceed.Wpf.DataGrid.Views
{
    public class TableViewScrollViewer : ScrollViewer
    {
    }

    public class Theme
    {
    }
}

namespace Xceed.Wpf.DataGrid.Markup
{
    using Xceed.Wpf.DataGrid.Views;

    public class ThemeConverter : TypeConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            return value is string ? new Theme() : base.ConvertFrom(context, culture, value);
        }
    }
}
