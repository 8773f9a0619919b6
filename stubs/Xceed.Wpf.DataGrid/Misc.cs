// Stand-in for the Xceed DataGrid for WPF, written from the program's use of it: licence holder, view settings, detail configuration.
using System.Collections.ObjectModel;
using System.Windows;

namespace Xceed.Wpf.DataGrid
{
    public static class Licenser
    {
        public static string LicenseKey { get; set; }
    }

    public enum ItemScrollingBehavior
    {
        Deferred,
        Immediate
    }

    public class TableView
    {
        public TableView()
        {
            FixedHeaders = new Collection<DataTemplate>();
        }

        public bool UseDefaultHeadersFooters { get; set; }

        public Collection<DataTemplate> FixedHeaders { get; set; }
    }

    public class DetailConfiguration
    {
        public DetailConfiguration()
        {
            Columns = new ColumnCollection();
        }

        public string RelationName { get; set; }

        public ColumnCollection Columns { get; private set; }
    }
}
