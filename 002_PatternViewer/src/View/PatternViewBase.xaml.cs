/*
 * Shows a row collection of RowModel items, with their SubItems as nested detail rows, in an Xceed
 * WPF DataGrid, next to a panel of marker bars. Setting DataSource builds a new
 * DataGridCollectionView with a detail description. It clears and re-adds the columns through the
 * virtual AddColumns and filters out rows whose Visible is false. Cell clicks, the grid's
 * CurrentItem changes and marker events lead into SetGlobalCurrentItem and SelectionHelper, and
 * OnCurrentItemChanged then redraws the marker selections and updates the status object. Scrolling
 * goes through the grid's TableViewScrollViewer, and vertical offset changes are passed on through
 * VerticalScrollChangedEvent.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.DataGrid;
using System.Collections;
using System.ComponentModel;
using PatternViewer.Model;
using PatternViewer.Helper;
using System.Windows.Data;
using System.Windows.Input;
using Xceed.Wpf.DataGrid.Views;
using Action = PatternViewer.Model.Action;
using log4net;

namespace PatternViewer.View {
    public partial class PatternViewBase : UserControl, IPatternView {

        /// <summary>
        /// Supplies the rows of a detail level: for each parent RowModel the details are its
        /// SubItems collection. SetDataSource adds one of these to each new view's
        /// DetailDescriptions.
        /// </summary>
        public class RowModelDetailDescription : PropertyDetailDescription {
            public RowModelDetailDescription() : base(new CollectionPropertyDescriptor()) { }
            protected override IEnumerable GetDetailsForParentItem(DataGridCollectionViewBase parentCollectionView, object parentItem) {
                RowModel parent = parentItem as RowModel;
                return parent.SubItems;
            }
        }

        /// <summary>
        /// A grid column that also carries an id string, fixed at construction. The factories below
        /// pass ColumnInfo ids for the index, notes and cell columns and null for the expander,
        /// selection and bookmark columns.
        /// </summary>
        public class GridColumn : Column {
            private string id;
            public GridColumn(string field, object title, BindingBase b, string id) : base(field, title, b) {
                this.id = id;
            }

            public string Id {
                get { return id; }
            }
        }
        public class NotesColumn : GridColumn {
            public NotesColumn(string field, object title, BindingBase b, string id) : base(field, title, b, id) {
            }
            /// <summary>
            /// Gives the column the string form of its field name, "Notes" for the column built by
            /// CreateNotesColumn, whose Title is the column object itself.
            /// </summary>
            public override string ToString() {
                return FieldName;
            }
        }

        /// <summary>
        /// Set by the CLR DataSource setter after the grid is rebuilt; setting this dependency
        /// property directly through SetValue does not run SetDataSource.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty =
            DependencyProperty.Register("DataSource", typeof(IRowCollection), typeof(PatternViewBase));
        public static readonly DependencyProperty MarkerbarHeightProperty =
             DependencyProperty.Register("MarkerbarHeight", typeof(int), typeof(PatternViewBase));


        /// <summary>
        /// Bars added through AddMarkerBar, in the same order as their columns in MarkerBarPanel;
        /// ClearMarkerBarPanel trims the list back to its first entry.
        /// </summary>
        private IList<MarkerBar> markerbars = new List<MarkerBar>();

        public IList<MarkerBar> Markerbars {
            get { return markerbars; }
        }

        /// <summary>
        /// Raised from ScrollChanged with the integer vertical offset, and only when that truncated
        /// offset differs from the last one seen.
        /// </summary>
        public event VerticalScrollChanged VerticalScrollChangedEvent;
        protected log4net.ILog Log;
        protected PatternViewProperties properties;
        private PatternViewStatus status;
        /// <summary>
        /// Starts at 0, so a first scroll event at offset 0 raises nothing.
        /// </summary>
        private int lastVerticalScrollOffset;

        public PatternViewBase() {
            // The logger is keyed by the runtime type, so derived views log under their own type.
            Log = log4net.LogManager.GetLogger(GetType());
            InitializeComponent();
            this.DataContext = null;
            properties = new PatternViewProperties();
            status = new PatternViewStatus(this);
            // Added before any data source exists, because ConfigureColumns later reads
            // DetailConfigurations[0].Columns.
            grid.DetailConfigurations.Add((DetailConfiguration)Resources["SubItemsDetailConfiguration"]);
            // grid_PropertyChanged watches for CurrentItem changes so that selection and markers
            // follow keyboard and programmatic moves.
            grid.PropertyChanged += new PropertyChangedEventHandler(grid_PropertyChanged);
            // Leaves the grid with no clipboard exporters of its own.
            grid.ClipboardExporters.Clear();
        }

        /// <summary>
        /// Offsets are compared after truncation: 10.4 followed by 10.9 both give 10, so the second
        /// event is dropped, while a move from 10.9 to 11.2 raises the event with 11.
        /// </summary>
        void ScrollChanged(object sender, ScrollChangedEventArgs e) {
            if (lastVerticalScrollOffset == (int)e.VerticalOffset) return;
            lastVerticalScrollOffset = (int)e.VerticalOffset;
            if (VerticalScrollChangedEvent != null) VerticalScrollChangedEvent(this, (int)e.VerticalOffset);
        }

        /// <summary>
        /// Clamps the target to the range 0 to ExtentHeight: with an extent of 3200, an offset of
        /// 5000 scrolls to 3200 and -20 scrolls to 0. The scroll call is skipped when the current
        /// truncated offset already equals the target.
        /// </summary>
        public void SetVerticalScrollOffset(int offset) {
            if (offset > ScrollViewer.ExtentHeight) {
                offset = (int)ScrollViewer.ExtentHeight;
            }
            if (offset < 0) {
                offset = 0;
            }
            if (VerticalScrollOffset != offset) {
                ScrollViewer.ScrollToVerticalOffset(offset);
            }
        }
        public void SetVerticalScrollVisibility(ScrollBarVisibility val) {
            ScrollViewer.VerticalScrollBarVisibility = val;
        }

        /// <summary>
        /// True while the offset is below ScrollableHeight (extent minus viewport), that is, while
        /// more content lies below the view.
        /// </summary>
        public bool CanVScrollDown {
            get { return ScrollViewer.VerticalOffset < ScrollViewer.ScrollableHeight; }
        }

        public int VerticalScrollOffset {
            get { return (int)ScrollViewer.VerticalOffset; }
        }
        public int ExtentHeight {
            get { return (int)ScrollViewer.ExtentHeight; }
        }

        /// <summary>
        /// Compares the raw double offset, so 0.3 counts as able to scroll up even though
        /// VerticalScrollOffset reports 0.
        /// </summary>
        public bool CanVScrollUp {
            get { return ScrollViewer.VerticalOffset != 0; }
        }


        /// <summary>
        /// Links the markable and the new bar both ways and gives the markable this view. The bar
        /// is not placed on the panel here; AddMarkerBar does that.
        /// </summary>
        public MarkerBar CreateMarkerBar(IMarkable markable, string image, ContextMenu menu) {
            var markerBar = new MarkerBar(markable);
            markable.View = this;
            markable.MarkerBar = markerBar;
            markerBar.SetButtonImage(image);
            markerBar.SetContextMenu(menu);
            return markerBar;
        }

        /// <summary>
        /// Each bar gets a new column appended to MarkerBarPanel, so bars line up left to right in
        /// the order they are added. The cast accepts only a concrete MarkerBar. Duplicates are not
        /// checked here, and HasMarkerBar lets a caller check first. The click and hover handlers
        /// subscribed here are removed again in ClearMarkerBarPanel.
        /// </summary>
        public void AddMarkerBar(IMarkerBar bar) {
            MarkerBar m = (MarkerBar)bar;
            var columnDefinition = new ColumnDefinition();
            MarkerBarPanel.ColumnDefinitions.Add(columnDefinition);
            Grid.SetColumn(m, MarkerBarPanel.ColumnDefinitions.Count - 1);
            MarkerBarPanel.Children.Add(m);
            markerbars.Add(m);
            MarkerBarPanel.Visibility = Visibility.Visible;
            m.MarkerClicked += new OnMarkerClicked(MarkerClicked);
            m.MarkerHover += new OnMarkerHover(MarkerHover);
        }

        public bool HasMarkerBar(IMarkerBar m) {
            return markerbars.Contains((MarkerBar)m);
        }

        /// <summary>
        /// While the pointer is over a marker, its row becomes the status highlight, and leaving
        /// the marker clears it.
        /// </summary>
        void MarkerHover(RowModel marker, bool onMarker) {
            status.HighlightRow = onMarker ? marker : null;
        }

        /// <summary>
        /// Keeps the first bar (list index 0, its panel child and its column definition) and
        /// removes each later one. Unsubscribing with new delegate instances still works, because
        /// delegate removal matches on target and method. The list is trimmed from the end, and a
        /// garbage collection is then forced.
        /// </summary>
        public void ClearMarkerBarPanel() {
            for (int i = 1; i < markerbars.Count; i++) {
                markerbars[i].MarkerClicked -= new OnMarkerClicked(MarkerClicked);
                markerbars[i].MarkerHover -= new OnMarkerHover(MarkerHover);
            }

            if (MarkerBarPanel.Children.Count > 1) {
                MarkerBarPanel.Children.RemoveRange(1, MarkerBarPanel.Children.Count - 1);
                MarkerBarPanel.ColumnDefinitions.RemoveRange(1, MarkerBarPanel.ColumnDefinitions.Count - 1);
            }
            while (markerbars.Count > 1) {
                markerbars.RemoveAt(markerbars.Count - 1);
            }
            GC.Collect();
        }

        /// <summary>
        /// A marker click carries a row index, which is handed to ModelHelper together with this
        /// view.
        /// </summary>
        private void MarkerClicked(int index) {
            ModelHelper.MarkerClicked(index, this);
        }

        /// <summary>
        /// Ends an edit still in progress when the grid loses focus. editingCell is set by
        /// CellClick's deferred BeginEdit and cleared by EditEnded.
        /// </summary>
        private void grid_LostFocus(object sender, RoutedEventArgs e) {
            if (editingCell != null) {
                editingCell.EndEdit();
            }
        }

        /// <summary>
        /// Finds the RowModel behind an expander image: borders named PlusImage or MinusImage are
        /// expected, and the row is the DataContext of the DataRow that encloses them.
        /// </summary>
        private RowModel GetRow(object expander) {
            Border b = expander as Border;
            if (b != null && b.Name == "PlusImage" || b.Name == "MinusImage") {
                DataRow r = VisualHelper.FindParent<DataRow>(b);
                return (RowModel)r.DataContext;
            }
            return null;
        }

        private void ExpandDetails(RowModel model) {
            VisualHelper.ExpandDetails(model, grid);
        }

        private void CollapseDetails(RowModel model) {
            VisualHelper.CollapseDetails(model, grid);
        }

        /// <summary>
        /// Handlers for the plus and minus images of the expander template: the clicked row's
        /// details are expanded or collapsed through VisualHelper.
        /// </summary>
        private void ExpandClicked(Object sender, RoutedEventArgs re) {
            RowModel model = GetRow(sender);
            ExpandDetails(model);
        }

        private void CollapseClicked(Object sender, RoutedEventArgs re) {
            RowModel model = GetRow(sender);
            CollapseDetails(model);
        }

        /// <summary>
        /// A checked box deselects the row, and an unchecked or indeterminate one (?? false)
        /// selects it. The third argument is false here, whereas SetGlobalCurrentItem passes true
        /// for its Clear option. Marking the event handled stops it from bubbling further up.
        /// </summary>
        private void SelectionClicked(Object sender, RoutedEventArgs re) {
            CheckBox cb = sender as CheckBox;
            DataRow r = VisualHelper.FindParent<DataRow>(cb);
            RowModel model = (RowModel)r.DataContext;
            SelectionHelper helper = new SelectionHelper();

            if (cb.IsChecked ?? false) {
                helper.DeselectItem(model, DataSource);
            } else {
                helper.SelectItem(model, DataSource, false);
            }
            re.Handled = true;
        }

        protected IRowCollection _dataSrc;
        /// <summary>
        /// The backing field is set first, so DataSource already returns the new value while
        /// SetDataSource rebuilds the grid; the dependency property is set last. Assigning null
        /// empties the grid and leaves it collapsed.
        /// </summary>
        public IRowCollection DataSource {
            get { return _dataSrc; }
            set {
                _dataSrc = value;
                SetDataSource(value);
                SetValue(DataSourceProperty, value);
            }
        }

        public bool HasSelectedRows {
            get { return DataSource != null && DataSource.SelectedRowCount > 0; }
        }

        /// <summary>
        /// True only when exactly one row is selected and that row has a parent, so it is a
        /// sub-row. The enumerator's first item is that one selected row.
        /// </summary>
        public bool HasSingleChildRowSelected {
            get {
                if (DataSource == null || DataSource.SelectedRowCount != 1) return false;
                IEnumerator<RowModel> e = DataSource.SelectedItems.GetEnumerator();
                e.MoveNext();
                return e.Current.Parent != null;
            }
        }

        /// <summary>
        /// The current row's Index (sub-rows counted), the number a Find's Start and End are
        /// compared with. -1 means there is no current item.
        /// </summary>
        public int GlobalCurrentItemIndex {
            get {
                RowModel row = GlobalCurrentItem;
                if (row == null) return -1;
                return row.Index;
            }
        }

        
        /// <summary>
        /// The three row operations share one sequence: SelectionHelper changes the rows' hidden
        /// state or selection, ResetFilter reassigns the filter so the view checks each row's
        /// Visible again, and the markers are redrawn to match.
        /// </summary>
        protected void OnSelectHiddenRows() {
            SelectionHelper helper = new SelectionHelper();
            helper.SelectHiddenRows(DataSource);
            ResetFilter();
            ModelHelper.RefreshMarkers(this);
        }

        protected void OnHideSelectedRows() {
            SelectionHelper helper = new SelectionHelper();
            helper.HideSelectedRows(DataSource);
            ResetFilter();
            ModelHelper.RefreshMarkers(this);
        }

        protected void OnShowSelectedRows() {
            SelectionHelper helper = new SelectionHelper();
            helper.ShowSelectedRows(DataSource);
            ResetFilter();
            ModelHelper.RefreshMarkers(this);
        }

        #region Copy/paste/drag events

        /// <summary>
        /// Copy and cut do nothing in the base class. The handlers that follow throw
        /// NotImplementedException unless a derived view overrides them.
        /// </summary>
        public virtual void OnCopyRows(object sender, RoutedEventArgs e) {
        }

        public virtual void OnCutRows(object sender, RoutedEventArgs e) {
        }

        public virtual void OnPasteRows(object sender, RoutedEventArgs e) {
            throw new NotImplementedException();
        }

        public virtual void OnHideRows(object sender, RoutedEventArgs e) {
            throw new NotImplementedException();
        }

        public virtual void OnSelectHiddenRows(object sender, RoutedEventArgs e) {
            throw new NotImplementedException();
        }

        public virtual void OnInsertRows(object sender, RoutedEventArgs e) {
            throw new NotImplementedException();
        }

        public virtual void OnAddBookmark(object sender, System.Windows.RoutedEventArgs e) {
            throw new NotImplementedException();
        }
        public virtual void OnToggleBookmark(RowModel row) {
            throw new NotImplementedException();
        }

        public virtual void OnDeleteSelectedRows(object sender, RoutedEventArgs e) {
            throw new NotImplementedException();
        }

        #endregion

        #region Scrolling

        private void ResetFixedColumns(bool set) {
        }

        #endregion

        /// <summary>
        /// Reacts only to presses inside a horizontal scroll bar, found by walking up from the
        /// original source. ResetFixedColumns(false) is queued on the dispatcher, so it runs after
        /// the current input has been handled.
        /// </summary>
        private void ScrollBarMouseDown(object sender, RoutedEventArgs e) {

            System.Windows.Controls.Primitives.ScrollBar sb = VisualHelper.FindParent<System.Windows.Controls.Primitives.ScrollBar>((DependencyObject)e.OriginalSource);
            Action action = delegate() {
                ResetFixedColumns(false);
            };
            if (sb != null && sb.Orientation == Orientation.Horizontal) {
                Dispatcher.BeginInvoke(action);
            }
        }

        #region DataGrid stuff

        /// <summary>
        /// Searched for in the grid's visual tree on every access rather than cached, so each
        /// scroll property or call walks the tree again.
        /// </summary>
        protected Xceed.Wpf.DataGrid.Views.TableViewScrollViewer ScrollViewer {
            get {
                return (TableViewScrollViewer)PatternViewer.Helper.VisualHelper.FindChild(grid, typeof(TableViewScrollViewer));
            }
        }

        /// <summary>
        /// The cell in edit mode, as started by CellClick; EditEnded sets it back to null.
        /// </summary>
        private DataCell editingCell;


        /// <summary>
        /// Merges CurrentItem changes. The first change queues one dispatcher callback and sets
        /// currentChangeScheduled, changes that arrive before the callback runs are ignored, and
        /// the callback clears the flag first. Three quick arrow-key moves therefore give one
        /// selection sync for whichever row is current when the callback runs. An unselected
        /// current row is selected with the same true argument the Clear option uses, and
        /// OnCurrentItemChanged runs only while a data source is set.
        /// </summary>
        public void grid_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            Action action = delegate() {
                currentChangeScheduled = false;
                if (DataSource != null) {
                    if (GlobalCurrentItem != null && !GlobalCurrentItem.Selected) {
                        SelectionHelper helper = new SelectionHelper();
                        helper.SelectItem(GlobalCurrentItem, DataSource, true);
                    }
                    OnCurrentItemChanged();
                }
            };
            if (e.PropertyName == "CurrentItem" && !currentChangeScheduled) {
                currentChangeScheduled = true;
                Dispatcher.BeginInvoke(action);
            }
        }

        private void OnEditorLostFocus(object sender, RoutedEventArgs re) {
        }

        /// <summary>
        /// Clearing editingCell keeps grid_LostFocus from calling EndEdit on a cell that has
        /// already left edit mode.
        /// </summary>
        private void EditEnded(object sender, RoutedEventArgs e) {
            DataCell cell = (DataCell)sender;
            RowModel row = (RowModel)cell.DataContext;
            editingCell = null;
        }

        private DataGridContext GetChildContext(RowModel parent) {
            // By default the dataContext matches the parent item, so the easiest 
            // way to retrieve the child context is to retrieve the root for the detail
            // configuration and to retrieve the (nested) detail context using its 
            // "name" and the parent item.
            DataGridContext rootContext = DataGridControl.GetDataGridContext(grid);
            // The name has to match the detail configuration's name. SetGlobalCurrentItem treats a
            // null context as a collapsed parent and expands it before asking again.
            return rootContext.GetChildContext(parent, "SubItems" /*subDetailConfigurationName*/);
        }

        /// <summary>
        /// The menu opens directly below the clicked cell.
        /// </summary>
        private void OpenContextMenu(DataCell cell, ContextMenu cm) {
            cm.PlacementTarget = cell;
            cm.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            cm.IsOpen = true;
        }

        /// <summary>
        /// One shared menu resource serves all rows. Its Tag remembers the row it was last opened
        /// for, so that row's HasBookmarkContextMenu flag is turned off before the flag moves to
        /// the new row.
        /// </summary>
        private void OpenBookmarkContextMenu(RowModel row, DataCell cell) {
            ContextMenu cm = (ContextMenu)FindResource("BookmarkContextMenu");
            if(cm.Tag != null) {
                ((RowModel)cm.Tag).HasBookmarkContextMenu = false;
            }
            cm.Tag = row;
            row.HasBookmarkContextMenu = true;
            OpenContextMenu(cell, cm);
        }

        /// <summary>
        /// Clears the flag of the row in Tag. Tag itself stays set, so the next open clears that
        /// row's flag again.
        /// </summary>
        private void OnBookmarkContextMenuClosed(object sender, RoutedEventArgs e) {
            Log.Info("Bookmark context menu closed");
            ContextMenu cm = (ContextMenu)sender;
            RowModel model = (RowModel)cm.Tag;
            if(model != null) {
                model.HasBookmarkContextMenu = false;
            }
        }

        /// <summary>
        /// Checks run in a fixed order. A click in the Bookmark column opens the bookmark menu with
        /// the right button or toggles the bookmark with any other button, and either way makes the
        /// row current. A right click elsewhere makes the row current and opens the menu from
        /// GetRowContextMenu. Shift selects a range, a click on the current row begins editing, and
        /// a click on any other row makes it current with the Clear option.
        /// </summary>
        private void CellClick(Object sender, RoutedEventArgs re) {
            Action beginEdit = null;
            MouseButtonEventArgs e = re as MouseButtonEventArgs;
            DataRow r = VisualHelper.FindParent<DataRow>((DependencyObject)sender);
            DataCell cell = (DataCell)sender;
            RowModel row = (RowModel)r.DataContext;


            if (cell.ParentColumn.FieldName == "Bookmark") {
                if (e.ChangedButton == MouseButton.Right) {
                    OpenBookmarkContextMenu(row, cell);
                    re.Handled = true;
                }
                else {
                    OnToggleBookmark(row);
                }
                // ClearIfNotSelected keeps an existing multi-selection when the clicked row is
                // already part of it.
                SetGlobalCurrentItem(row, CurrentSelectionOptions.ClearIfNotSelected);
                return;
            }

            ResetFixedColumns(true);
            // Either Shift key counts.
            bool isShiftKeyDown = Util.IsKeyDown(Key.RightShift) ||
                Util.IsKeyDown(Key.LeftShift);
            SelectionHelper helper = new SelectionHelper();

            if (e.ChangedButton == MouseButton.Right) {
                SetGlobalCurrentItem(row, CurrentSelectionOptions.ClearIfNotSelected);
                OpenContextMenu(cell, GetRowContextMenu(row));
                re.Handled = true;
                return;
            }

            if (isShiftKeyDown) {
                // The previous current row is read before SetGlobalCurrentItem replaces it,
                // because it is the anchor of the range passed to SelectItems. With option None,
                // the clicked row is still selected with a true argument before the range is
                // selected.
                var current = GlobalCurrentItem;
                SetGlobalCurrentItem(row, CurrentSelectionOptions.None);
                helper.SelectItems(current, row, grid);
                return;
            }

            // Editing takes two clicks: the first makes the row current, and a second click on an
            // editable cell of the current row begins the edit. BeginEdit is queued on the
            // dispatcher, so it runs after this click has been processed.
            if (r.IsCurrent) {
                if (!cell.ParentColumn.ReadOnly && !cell.IsBeingEdited) {
                    if (beginEdit == null) {
                        beginEdit = delegate() {
                            cell.BeginEdit();
                            editingCell = cell;
                        };
                    }
                    Dispatcher.BeginInvoke(beginEdit);
                }
            }
            else {
                SetGlobalCurrentItem(row, CurrentSelectionOptions.Clear);
            }
            return;
        }

        #endregion

        /// <summary>
        /// Shows the first column with that field name in the top-level grid and, separately, the
        /// first in the detail configuration, so a single call shows a column at both levels.
        /// </summary>
        public void ShowColumn(string name) {
            foreach (Column c in grid.Columns) {
                if (c.FieldName == name) {
                    c.Visible = true;
                    break;
                }
            }
            foreach (Column c in grid.DetailConfigurations[0].Columns) {
                if (c.FieldName == name) {
                    c.Visible = true;
                    break;
                }
            }
        }

        #region Columns

       
        /// <summary>
        /// Like the selection, bookmark, notes and cell factories, this registers a
        /// DataGridItemProperty with a sort comparer on the view under the same field name the
        /// column uses. An empty Binding binds the cell to the whole row. The column is its own
        /// Title, so the title template receives the column object. It is 18 wide, read-only and
        /// hidden from the column chooser.
        /// </summary>
        public GridColumn CreateExpanderColumn(DataGridCollectionView view) {
            SelfPropertyDescriptor selfDescriptor = new SelfPropertyDescriptor("Expander");

            DataGridItemProperty pd = new DataGridItemProperty(
                "Expander", selfDescriptor);

            pd.SortComparer = new ExpandedSortHelper();
            view.ItemProperties.Add(pd);
            Binding b = new Binding();

            GridColumn expanderColumn = new GridColumn(
                    "Expander",
                    null, // Sets title of column
                    b,
                    null);
            expanderColumn.ReadOnly = true;
            expanderColumn.Title = expanderColumn;
            expanderColumn.TitleTemplate = (DataTemplate)FindResource("ExpanderTitleTemplate");
            expanderColumn.Width = 18;
            expanderColumn.MinWidth = 18;
            expanderColumn.CellContentTemplate =
               (DataTemplate)FindResource("ExpanderTemplate");
            expanderColumn.ShowInColumnChooser = false;
            return expanderColumn;
        }

        /// <summary>
        /// Built the same way as the expander column, with SelectionSortHelper for sorting.
        /// isDetail picks the title template used for nested rows.
        /// </summary>
        public GridColumn CreateSelectionColumn(DataGridCollectionView view, bool isDetail) {
            SelfPropertyDescriptor selfDescriptor = new SelfPropertyDescriptor("Selection");

            DataGridItemProperty pd = new DataGridItemProperty(
                "Selection", selfDescriptor);

            pd.SortComparer = new SelectionSortHelper();
            view.ItemProperties.Add(pd);
            Binding b = new Binding();

            GridColumn cb = new GridColumn(
                    "Selection",
                    null, // Sets title of column
                    b,
                    null);
            cb.Title = cb;
            cb.TitleTemplate = isDetail ? (DataTemplate)FindResource("DetailSelectionTitleTemplate") : (DataTemplate)FindResource("SelectionTitleTemplate");

            cb.ReadOnly = true;
            cb.Width = 18;
            cb.MinWidth = 18;
            cb.CellContentTemplate = (DataTemplate)FindResource("SelectionCheckboxTemplate");
            cb.ShowInColumnChooser = false;
            return cb;
        }

        public GridColumn CreateBookmarkColumn(DataGridCollectionView view, bool isDetail) {
            SelfPropertyDescriptor selfDescriptor = new SelfPropertyDescriptor("Bookmark");

            DataGridItemProperty pd = new DataGridItemProperty(
                "Bookmark", selfDescriptor);

            pd.SortComparer = new BookmarkSortHelper();
            view.ItemProperties.Add(pd);
            Binding b = new Binding();
            // OneWay: the cell only displays the row, and bookmark changes go through
            // OnToggleBookmark from CellClick.
            b.Mode = BindingMode.OneWay;
            GridColumn bookmarkColumn = new GridColumn(
                    "Bookmark",
                    null, 
                    b,
                    null);
            bookmarkColumn.Title = bookmarkColumn;
            bookmarkColumn.ReadOnly = true;
            bookmarkColumn.Width = 18;
            bookmarkColumn.MinWidth = 18;
            bookmarkColumn.TitleTemplate = isDetail ? (DataTemplate)FindResource("DetailBookmarkTitleTemplate") : (DataTemplate)FindResource("BookmarkTitleTemplate");

            bookmarkColumn.CellContentTemplate =
                (DataTemplate)FindResource("BookmarkTemplate");
            bookmarkColumn.ShowInColumnChooser = false;
            return bookmarkColumn;
        }

        /// <summary>
        /// In diff mode the index is read from the row's first cell (binding Cells[0], field
        /// "Cell0"), and otherwise from the row's Index property. Unlike the other factories, this
        /// one registers no item property on the view.
        /// </summary>
        public GridColumn CreateIndexColumn(DataGridCollectionView view, bool diff, bool isDetail, double width) {
            GridColumn indexColumn = null;
            if (diff) {
                Binding b1 = new Binding("Cells[0]");
                indexColumn = new GridColumn("Cell" + 0, "Index", b1, ColumnInfo.IndexId);
            }
            else {
                Binding b2 = new Binding("Index");
                indexColumn = new GridColumn("Index", "Index", b2, ColumnInfo.IndexId);
            }
            indexColumn.IsMainColumn = true;
            indexColumn.ReadOnly = true;
            indexColumn.Width = width;
            indexColumn.TitleTemplate = isDetail ? (DataTemplate)FindResource("DetailTitleTemplate") : (DataTemplate)this.FindResource("TitleTemplate");
            indexColumn.CellContentTemplate = (DataTemplate)this.FindResource("IndexContentTemplate");
            indexColumn.ShowInColumnChooser = false;
            return indexColumn;
        }

        /// <summary>
        /// The column starts hidden until ShowColumn("Notes") is called. The TwoWay binding writes
        /// edits back to the row's Notes. SortHelper receives this view.
        /// </summary>
        public GridColumn CreateNotesColumn(DataGridCollectionView view, bool isDetail, string title, double width) {
            NotesPropertyDescriptor descriptor = new NotesPropertyDescriptor();

            DataGridItemProperty pd = new DataGridItemProperty(
            "Notes", descriptor);

            pd.SortComparer = new SortHelper(this);
            view.ItemProperties.Add(pd);
            Binding b1 = new Binding("Notes");
            b1.Mode = BindingMode.TwoWay;
            GridColumn notesColumn = new NotesColumn(
                    "Notes",
                    title, // Sets title of column
                    b1,
                    ColumnInfo.NotesId);
            notesColumn.Visible = false;
            notesColumn.Title = notesColumn;
            notesColumn.Width = width;
            notesColumn.TitleTemplate = isDetail ? (DataTemplate)FindResource("NotesDetailTitleTemplate") : (DataTemplate)this.FindResource("NotesTitleTemplate");
            notesColumn.CellContentTemplate = (DataTemplate)this.FindResource("NotesContentTemplate");
            return notesColumn;
        }

        /// <summary>
        /// The field name and binding path come from the cell index: for cellIndex 3 the field is
        /// "Cell3" and the binding is Cells[3]. Wrapping is copied from TextWrap at creation, so
        /// new columns match the current setting.
        /// </summary>
        public GridColumn CreateColumn(DataGridCollectionView view, int cellIndex, bool readOnly, bool isDetail, double width, string title, string id) {
            IRowCollection col = (IRowCollection)view.SourceCollection;

            CustomPropertyDescriptor customDescriptor = new CustomPropertyDescriptor(title, cellIndex);


            DataGridItemProperty pd = new DataGridItemProperty(
                 "Cell" + cellIndex, customDescriptor);

            pd.SortComparer = new SortHelper(this);
            view.ItemProperties.Add(pd);
            Binding b = new Binding("Cells[" + cellIndex + "]");
            b.Mode = BindingMode.TwoWay;
            GridColumn column = new GridColumn(
                    "Cell" + cellIndex,
                    title, // Sets title of column
                     b,
                    id);

            column.ReadOnly = readOnly;
            column.TitleTemplate = isDetail ? (DataTemplate)this.FindResource("DetailTitleTemplate") : (DataTemplate)this.FindResource("TitleTemplate");
            column.Width = width;
            column.TextWrapping = TextWrap;

            column.CellContentTemplate =
                (DataTemplate)this.FindResource("CellContentTemplate");
            return column;
        }

        #endregion

        /// <summary>
        /// Order matters: item properties are cleared on the root view and on the first detail
        /// description, then the top-level and detail columns are cleared, and only then does
        /// AddColumns fill both levels again. It relies on DetailConfigurations[0] from the
        /// constructor and DetailDescriptions[0], which SetDataSource adds just before calling
        /// this.
        /// </summary>
        private void ConfigureColumns(DataGridCollectionView view) {
            ColumnCollection cols = grid.DetailConfigurations[0].Columns;

            view.ItemProperties.Clear();
            view.DetailDescriptions[0].ItemProperties.Clear();

            grid.Columns.Clear();
            cols.Clear();

            AddColumns(view);
        }

        public override string ToString() {
            return properties.PathName;
        }

        /// <summary>
        /// The setter updates only the top-level grid.Columns. Detail columns pick up the value
        /// when CreateColumn builds them.
        /// </summary>
        public TextWrapping TextWrap {
            get { return _textWrap; }
            set { _textWrap = value;
                foreach (Column c in grid.Columns) {
                    c.TextWrapping = value;
                }
            }
        }

        TextWrapping _textWrap = TextWrapping.NoWrap;


        /// <summary>
        /// Returns at once, with no selection change, for null or for the row that is already
        /// current. For a sub-row, the current item is set on its parent's child context. If that
        /// context is missing because the parent is collapsed, the parent is expanded and the
        /// context is fetched again. Clear and None pass true, and ClearIfNotSelected passes true
        /// only when the row was not yet selected.
        /// </summary>
        public void SetGlobalCurrentItem(RowModel value, CurrentSelectionOptions option) {
            if (value == GlobalCurrentItem || value == null) return;
            if (value.Parent != null) {
                DataGridContext parentContext = GetChildContext(value.Parent);
                if (parentContext == null) {
                    ExpandDetails(value.Parent);
                    parentContext = GetChildContext(value.Parent);
                }
                parentContext.CurrentItem = value;
            }
            else {
                grid.CurrentItem = value;
            }
            SelectionHelper selectionHelper = new SelectionHelper();
            if (option == CurrentSelectionOptions.Clear) {
                selectionHelper.SelectItem(value, DataSource, true);
                return;
            }
            if (option == CurrentSelectionOptions.ClearIfNotSelected) {
                selectionHelper.SelectItem(value, DataSource, !value.Selected);
                return;
            }
            selectionHelper.SelectItem(value, DataSource, true);
        }

        /// <summary>
        /// True while a CurrentItem callback from grid_PropertyChanged is queued but has not yet
        /// run.
        /// </summary>
        bool currentChangeScheduled = false;
        /// <summary>
        /// The grid's current item across all nesting levels, cast to RowModel.
        /// </summary>
        public RowModel GlobalCurrentItem {
            get { return (RowModel)grid.GlobalCurrentItem; }
        }

        public int TotalRowCount {
            get { return DataSource != null ? DataSource.TotalRowCount : 0; }
        }
        /// <summary>
        /// Counts rows that are not hidden: 120 total with 15 hidden gives 105. Both counts are 0
        /// without a data source.
        /// </summary>
        public int VisibleRowCount {
            get { return DataSource != null ? DataSource.TotalRowCount - DataSource.HiddenRowCount : 0; }
        }

        /// <summary>
        /// The grid is collapsed and detached first, and the new view gets its detail description,
        /// columns and filter before it becomes ItemsSource and the grid is shown again. With null
        /// the grid stays collapsed and empty. A garbage collection is forced at the end.
        /// </summary>
        private void SetDataSource(IRowCollection value) {
            grid.Visibility = Visibility.Collapsed;
            grid.ItemsSource = null;
            if (value != null) {
                _dataView = new DataGridCollectionView(value);
                RowModelDetailDescription detailDescription = new RowModelDetailDescription();
                _dataView.DetailDescriptions.Add(detailDescription);
                ConfigureColumns(_dataView);
                _dataView.Filter = new Predicate<object>(ContainsFilter);

                grid.ItemsSource = _dataView;
                grid.Visibility = Visibility.Visible;
            }
            GC.Collect();
        }

        /// <summary>
        /// Built by SetDataSource. ResetFilter works on grid.ItemsSource instead, which is the same
        /// view once it has been assigned.
        /// </summary>
        protected DataGridCollectionView _dataView;

        public ColumnSet Columns {
            get { return properties.Columns; }
        }

        public PatternViewProperties Properties {
            get { return properties; }
        }

        public PatternViewStatus Status {
            get { return status; }
        }

        public virtual bool CanSort { get { throw new NotImplementedException(); } }
        public virtual void OnHeaderClicked(object sender, RoutedEventArgs re) {
            throw new NotImplementedException();
        }

        public virtual void AddColumns(DataGridCollectionView view) {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Redraws the selection on every marker bar, then records the current row in the status
        /// object. The deferred CurrentItem callback calls this only while a data source is set.
        /// </summary>
        public virtual void OnCurrentItemChanged() {
            foreach (MarkerBar m in markerbars) {
                m.DrawSelection();
            }
            status.CurrentRow = GlobalCurrentItem;
        }

        /// <summary>
        /// The view's filter: a row shows only while its Visible is true.
        /// </summary>
        public bool ContainsFilter(object obj) {
            RowModel r = (RowModel)obj;
            return r.Visible ;
        }

        /// <summary>
        /// Assigning a new predicate makes the view filter again, so rows whose Visible changed
        /// appear or disappear. Nothing happens while the grid has no ItemsSource.
        /// </summary>
        public void ResetFilter() {
            DataGridCollectionView view = (DataGridCollectionView)grid.ItemsSource;
            if (view != null) {
                view.Filter = new Predicate<object>(ContainsFilter);

            }
        }

        protected virtual ContextMenu GetRowContextMenu(RowModel row) {
            throw new NotImplementedException();
        }
    }
}
