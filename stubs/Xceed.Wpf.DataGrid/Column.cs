// Stand-in for the Xceed DataGrid for WPF, written from the program's use of it: columns.
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Data;

namespace Xceed.Wpf.DataGrid
{
    public class Column
    {
        private bool visible = true;

        protected Column(string fieldName, object title, BindingBase displayMemberBinding)
        {
            FieldName = fieldName;
            Title = title;
            DisplayMemberBinding = displayMemberBinding;
            Width = 100;
        }

        public string FieldName { get; private set; }
        public object Title { get; set; }
        public DataTemplate TitleTemplate { get; set; }
        internal BindingBase DisplayMemberBinding { get; private set; }
        /// <summary>
        /// A plain number of pixels here, while the Xceed column's Width is a ColumnWidth that also
        /// takes star sizes.
        /// </summary>
        public double Width { get; set; }
        public double MinWidth { get; set; }
        public DataTemplate CellContentTemplate { get; set; }
        public bool ShowInColumnChooser { get; set; } = true;
        public bool ReadOnly { get; set; }
        public bool IsMainColumn { get; set; }
        /// <summary>
        /// Only stored: no cell here reads it, so text never wraps by it.
        /// </summary>
        public TextWrapping TextWrapping { get; set; }

        public bool Visible
        {
            get { return visible; }
            set
            {
                visible = value;
                if (Owner != null) Owner.RaiseChanged();
            }
        }

        // Columns are not resized here, so the shown width is the set width.
        public double ActualWidth
        {
            get { return Math.Max(Width, MinWidth); }
        }

        internal ColumnCollection Owner { get; set; }
    }

    public class ColumnCollection : ObservableCollection<Column>
    {
        // Raised when a column is added or removed, or a column's Visible changes.
        internal event EventHandler Changed;

        protected override void InsertItem(int index, Column item)
        {
            item.Owner = this;
            base.InsertItem(index, item);
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnCollectionChanged(e);
            RaiseChanged();
        }

        internal void RaiseChanged()
        {
            if (Changed != null) Changed(this, EventArgs.Empty);
        }
    }
}
