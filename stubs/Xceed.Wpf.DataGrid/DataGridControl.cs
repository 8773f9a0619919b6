// Stand-in for the Xceed DataGrid for WPF, written from the program's use of it: the grid control and its contexts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using Xceed.Wpf.DataGrid.Views;

namespace Xceed.Wpf.DataGrid
{
    /// <summary>
    /// The grid's items (the root context, Items is the grid's view) or one parent's detail items.
    /// </summary>
    public class DataGridContext
    {
        private readonly DataGridControl grid;
        private readonly CollectionView items;

        internal DataGridContext(DataGridControl grid, CollectionView items)
        {
            this.grid = grid;
            this.items = items;
        }

        public CollectionView Items
        {
            get { return items ?? grid.ItemsSource as CollectionView; }
        }

        public object CurrentItem
        {
            set { grid.SetCurrent(value); }
        }

        /// <summary>
        /// Null unless this is the root context and the parent's details are expanded.
        /// </summary>
        public DataGridContext GetChildContext(object parentItem, string relationName)
        {
            // relationName is ignored, and a detail context never has children of its own, while
            // the Xceed context looks up the child by relation name and allows nested details.
            return items == null ? grid.GetChildContext(parentItem, null) : null;
        }
    }

    /// <summary>
    /// Shows the header rows of View.FixedHeaders and then one DataRow per item of ItemsSource,
    /// each expanded item followed by its detail rows (from the view's first detail description,
    /// with the first detail configuration's columns), all inside a TableViewScrollViewer that
    /// scrolls by rows: its vertical offsets count rows, as the program's tail scrolling expects.
    /// </summary>
    public class DataGridControl : ItemsControl, INotifyPropertyChanged
    {
        private const double DetailIndent = 18;

        private readonly DataGridContext rootContext;
        private readonly Dictionary<object, DataGridContext> childContexts = new Dictionary<object, DataGridContext>();
        private readonly HashSet<object> expanded = new HashSet<object>();
        private readonly Dictionary<object, DataRow> rows = new Dictionary<object, DataRow>();
        private readonly StackPanel content = new StackPanel();
        private readonly NotifyCollectionChangedEventHandler detailsChanged;
        private List<ColumnManagerRow> headers;
        private int firstRow;
        private TableViewScrollViewer scrollViewer;
        private object globalCurrentItem;
        private bool rebuildPending;
        private bool bringCurrentIntoView;

        public DataGridControl()
        {
            rootContext = new DataGridContext(this, null);
            detailsChanged = delegate { InvalidateRows(); };
            Columns = new ColumnCollection();
            Columns.Changed += delegate { InvalidateRows(); };
            DetailConfigurations = new ObservableCollection<DetailConfiguration>();
            DetailConfigurations.CollectionChanged += (s, e) =>
            {
                if (e.NewItems != null)
                {
                    foreach (DetailConfiguration configuration in e.NewItems)
                        configuration.Columns.Changed += delegate { InvalidateRows(); };
                }
                InvalidateRows();
            };
            ClipboardExporters = new ArrayList();

            FrameworkElementFactory viewer = new FrameworkElementFactory(typeof(TableViewScrollViewer), "PART_ScrollViewer");
            viewer.SetValue(ScrollViewer.HorizontalScrollBarVisibilityProperty, ScrollBarVisibility.Auto);
            viewer.SetValue(ScrollViewer.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Auto);
            viewer.SetValue(ScrollViewer.CanContentScrollProperty, true);
            FrameworkElementFactory border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BorderBrushProperty, new TemplateBindingExtension(BorderBrushProperty));
            border.SetValue(Border.BorderThicknessProperty, new TemplateBindingExtension(BorderThicknessProperty));
            border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
            border.AppendChild(viewer);
            Template = new ControlTemplate(typeof(DataGridControl)) { VisualTree = border };
            ApplyTemplate();
        }

        /// <summary>
        /// Never read: this stub builds no columns from the items whatever the value, while the
        /// Xceed grid generates columns when it is true.
        /// </summary>
        public bool AutoCreateColumns { get; set; }
        public TableView View { get; set; }
        public ColumnCollection Columns { get; private set; }
        public ObservableCollection<DetailConfiguration> DetailConfigurations { get; private set; }
        public IList ClipboardExporters { get; private set; }
        /// <summary>
        /// Only stored: rows here are rebuilt the same way whatever the value, with no deferred
        /// scrolling.
        /// </summary>
        public ItemScrollingBehavior ItemScrollingBehavior { get; set; }

        public object CurrentItem
        {
            set { SetCurrent(value); }
        }

        public object GlobalCurrentItem
        {
            get { return globalCurrentItem; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Only the grid itself yields a context here, so a row or cell gives null, while Xceed's
        /// context is an inherited attached property and rows and cells give the context they
        /// belong to.
        /// </summary>
        public static DataGridContext GetDataGridContext(DependencyObject o)
        {
            DataGridControl grid = o as DataGridControl;
            return grid != null ? grid.rootContext : null;
        }

        public DataGridContext GetChildContext(object parentItem, DetailConfiguration configuration)
        {
            DataGridContext context;
            return expanded.Contains(parentItem) && childContexts.TryGetValue(parentItem, out context) ? context : null;
        }

        public void ExpandDetails(object item)
        {
            if (!expanded.Add(item)) return;
            if (!childContexts.ContainsKey(item)) childContexts[item] = CreateChildContext(item);
            InvalidateRows();
        }

        public void CollapseDetails(object item)
        {
            if (expanded.Remove(item)) InvalidateRows();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (scrollViewer != null) scrollViewer.Content = null;
            scrollViewer = GetTemplateChild("PART_ScrollViewer") as TableViewScrollViewer;
            if (scrollViewer != null) scrollViewer.Content = content;
        }

        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);
            foreach (DataGridContext context in childContexts.Values)
                ((INotifyCollectionChanged)context.Items).CollectionChanged -= detailsChanged;
            childContexts.Clear();
            expanded.Clear();
            SetCurrent(null);
            InvalidateRows();
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            // The detail views filter with the grid's view, so they follow its refreshes.
            foreach (DataGridContext context in childContexts.Values) context.Items.Refresh();
            InvalidateRows();
        }

        internal void SetCurrent(object item)
        {
            if (item == globalCurrentItem) return;
            DataRow row;
            if (globalCurrentItem != null && rows.TryGetValue(globalCurrentItem, out row)) row.IsCurrent = false;
            globalCurrentItem = item;
            if (item != null)
            {
                if (rebuildPending) bringCurrentIntoView = true;
                else if (rows.TryGetValue(item, out row))
                {
                    row.IsCurrent = true;
                    BringIntoViewLater(row);
                }
            }
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("CurrentItem"));
        }

        internal void SortBy(Column column)
        {
            DataGridCollectionView view = ItemsSource as DataGridCollectionView;
            if (view != null) view.SortBy(column.FieldName);
        }

        private DataGridContext CreateChildContext(object parentItem)
        {
            DataGridCollectionView master = ItemsSource as DataGridCollectionView;
            IEnumerable details = null;
            if (master != null && master.DetailDescriptions.Count > 0)
                details = master.DetailDescriptions[0].GetDetailsForParentItem(master, parentItem);
            DataGridCollectionView view = new DataGridCollectionView(details ?? new object[0]);
            if (master != null) view.Filter = master.PassesFilter;
            ((INotifyCollectionChanged)view).CollectionChanged += detailsChanged;
            return new DataGridContext(this, view);
        }

        // Rows are rebuilt once, after the current batch of changes.
        private void InvalidateRows()
        {
            if (rebuildPending) return;
            rebuildPending = true;
            Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(Rebuild));
        }

        private void Rebuild()
        {
            rebuildPending = false;
            if (headers == null) CreateHeaders();
            foreach (ColumnManagerRow header in headers) header.Fill(this, Columns);
            rows.Clear();
            content.Children.RemoveRange(firstRow, content.Children.Count - firstRow);
            IEnumerable items = ItemsSource;
            if (items == null) return;
            // Only the first configuration is used, and its RelationName is never matched against
            // the detail description, while Xceed pairs each configuration with its relation by
            // name.
            ColumnCollection detailColumns = DetailConfigurations.Count > 0 ? DetailConfigurations[0].Columns : Columns;
            foreach (object item in items)
            {
                AddRow(rootContext, item, Columns, 0);
                DataGridContext child = GetChildContext(item, null);
                if (child == null) continue;
                foreach (object detail in child.Items) AddRow(child, detail, detailColumns, DetailIndent);
            }
            // A current item that left the view (hidden, deleted or collapsed) is current no more.
            if (globalCurrentItem != null && !rows.ContainsKey(globalCurrentItem)) SetCurrent(null);
            DataRow current;
            if (bringCurrentIntoView && globalCurrentItem != null && rows.TryGetValue(globalCurrentItem, out current))
                BringIntoViewLater(current);
            bringCurrentIntoView = false;
        }

        private void AddRow(DataGridContext context, object item, IEnumerable<Column> columns, double indent)
        {
            DataRow row = new DataRow { Margin = new Thickness(indent, 0, 0, 0) };
            row.Fill(context, item, columns);
            row.IsCurrent = item == globalCurrentItem;
            rows[item] = row;
            content.Children.Add(row);
        }

        private void CreateHeaders()
        {
            headers = new List<ColumnManagerRow>();
            // Only View.FixedHeaders are shown, once: UseDefaultHeadersFooters is never read, so
            // no default header rows are added as Xceed's TableView does when it is true, and a
            // View set after the first rebuild is not used.
            if (View == null) return;
            foreach (DataTemplate template in View.FixedHeaders)
            {
                UIElement header = template.LoadContent() as UIElement;
                if (header == null) continue;
                content.Children.Add(header);
                if (header is ColumnManagerRow) headers.Add((ColumnManagerRow)header);
            }
            firstRow = content.Children.Count;
        }

        private void BringIntoViewLater(DataRow row)
        {
            Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(row.BringIntoView));
        }
    }
}
