/*
 * Shows a text file as a grid of rows. Each line is parsed into cells, and a line that is not
 * level 0 becomes a sub row of the latest level-0 line. Loading reads the file in one step and
 * then builds a fresh RowCollection that replaces DataSource. Tailing appends only the new lines,
 * matches finds against them and keeps the view at the bottom if it was there. Bookmarks, find
 * results and the current item drive navigation, and most bulk commands first select rows through
 * FindHelper and then hide, show, delete or bookmark that selection. Deleting or clearing rows
 * also removes them from the find and bookmark Matches lists, and Dispose detaches those objects
 * and saves column widths into the properties.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using Odyssey.Controls;

using Xceed.Wpf.DataGrid;
using Xceed.Wpf.DataGrid.Views;

using PatternViewer.Converters;
using PatternViewer.Helper;
using PatternViewer.Model;

using Action = PatternViewer.Model.Action;

namespace PatternViewer.View
{
    public class PatternView : PatternViewBase, IDisposable
    {
        /// <summary>
        /// Bookmarked rows are listed in Matches. The bookmark methods below add or remove a row
        /// there whenever they change its BookmarkIndex, then redraw the marker bar.
        /// </summary>
        Bookmarks bookMarks = new Bookmarks();
        public Bookmarks BookMarks { get { return bookMarks; } }

        /// <summary>
        /// Starts with an empty RowCollection that uses the file's column set; Load fills it later.
        /// The bookmark marker bar is created here, so bookMarks.MarkerBar is already set when any
        /// bookmark method calls Draw.
        /// </summary>
        public PatternView(PatternViewProperties file)
        {
            properties = file;
            ColumnSet colSet = file.Columns;
            RowCollection ds = new RowCollection() { Columns = colSet };
            DataSource = ds;
            MarkerBar markerBar = CreateMarkerBar(bookMarks, "/View/images/bookmarksmarker16.png", (ContextMenu)MainWindow.Default.FindResource("BookmarksMarkerContextMenu"));
            AddMarkerBar(markerBar);

            SetItemScrollingBehavior(false);
        }

        public override bool CanSort { get { return true; } }

        /// <summary>
        /// Switches the Xceed grid between deferred and immediate item scrolling. The constructor
        /// starts with immediate scrolling.
        /// </summary>
        public void SetItemScrollingBehavior(bool deferred)
        {
            grid.ItemScrollingBehavior = deferred ? ItemScrollingBehavior.Deferred : ItemScrollingBehavior.Immediate;
        }

        /// <summary>
        /// Index 0 removes bookmarks: every selected row that has one leaves Matches and gets index
        /// 0. Any other index is set on every selected row, but only rows without a bookmark are
        /// added to Matches, so moving a row from bookmark 1 to bookmark 2 does not list it twice.
        /// </summary>
        public void OnAddBookmark(int index)
        {
            if (index == 0)
            {
                foreach (RowModel row in DataSource.SelectedItems)
                {
                    if (row.HasBookmark)
                    {
                        bookMarks.Matches.Remove(row);
                        row.BookmarkIndex = 0;
                    }
                }
            }
            else
            {
                foreach (RowModel row in DataSource.SelectedItems)
                {
                    if (!row.HasBookmark)
                        bookMarks.Matches.Add(row);
                    row.BookmarkIndex = index;
                }
            }
            bookMarks.MarkerBar.Draw();
        }

        /// <summary>
        /// Acts only on the current item and does nothing without one. The menu item's Tag must
        /// hold an integer string, because int.Parse throws on anything else. The Bookmark column
        /// is shown so the new mark is visible.
        /// </summary>
        public override void OnAddBookmark(Object sender, RoutedEventArgs e)
        {
            RibbonMenuItem cmd = (RibbonMenuItem)sender;
            RowModel row = GlobalCurrentItem;
            if (row == null)
                return;
            if (!row.HasBookmark)
                bookMarks.Matches.Add(row);
            row.BookmarkIndex = int.Parse((string)cmd.Tag);
            Log.Info("Add bookmark" + row.BookmarkIndex);
            ShowColumn("Bookmark");
            bookMarks.MarkerBar.Draw();
        }

        /// <summary>
        /// Clears every bookmarked row returned by DataSource.IterateDetails(true), setting each
        /// one's index back to 0. The marker bar is redrawn once, after the loop.
        /// </summary>
        public void OnClearAllBookmarks()
        {
            foreach (RowModel row in DataSource.IterateDetails(true))
            {
                if (row.HasBookmark)
                {
                    bookMarks.Matches.Remove(row);
                    row.BookmarkIndex = 0;
                }
            }
            bookMarks.MarkerBar.Draw();
        }

        /// <summary>
        /// A new bookmark uses the ribbon's SelectedBookmark plus one, so SelectedBookmark 0 gives
        /// bookmark 1 and never the index 0 that clearing uses.
        /// </summary>
        public override void OnToggleBookmark(RowModel row)
        {
            if (row.HasBookmark)
            {
                bookMarks.Matches.Remove(row);
                row.BookmarkIndex = 0;
            }
            else
            {
                row.BookmarkIndex = MainWindow.Default.SelectedBookmark + 1;
                bookMarks.Matches.Add(row);
            }
            bookMarks.MarkerBar.Draw();
        }

        /// <summary>
        /// Walks forward with ModelHelper.IterateDetails from the current item, or from Head when
        /// there is none. The start row itself is skipped, so repeated calls move on to the next
        /// bookmark. If nothing is found, only a temporary status is set and the current item stays
        /// as it was.
        /// </summary>
        public void OnBookmarkNext()
        {
            if (DataSource.Count == 0)
                return;
            RowModel row = (GlobalCurrentItem == null) ? DataSource.Head : GlobalCurrentItem;
            RowModel next = null;
            foreach (RowModel r in ModelHelper.IterateDetails(row, grid))
            {
                if (r != row && r.HasBookmark)
                {
                    next = r;
                    break;
                }
            }
            if (next == null)
            {
                Status.TempStatus = "Bookmark not found!";
                return;
            }
            SetGlobalCurrentItem(next, CurrentSelectionOptions.Clear);
        }

        /// <summary>
        /// Same walk as the parameterless overload, but it stops only at a row whose BookmarkIndex
        /// equals the given index. For example, index 2 skips rows marked 1 or 3.
        /// </summary>
        public void OnBookmarkNext(int index)
        {
            if (DataSource.Count == 0)
                return;
            RowModel row = (GlobalCurrentItem == null) ? DataSource.Head : GlobalCurrentItem; // start from here
            RowModel next = null;
            foreach (RowModel r in ModelHelper.IterateDetails(row, grid))
            {
                if (r != row && r.BookmarkIndex == index)
                {
                    next = r;
                    break;
                }
            }
            if (next == null)
            {
                Status.TempStatus = "Bookmark not found!";
                return;
            }
            SetGlobalCurrentItem(next, CurrentSelectionOptions.Clear);
        }

        /// <summary>
        /// Walks backward with ReverseIterateDetails, starting from Tail when no item is current.
        /// The start row is skipped, as in the forward search.
        /// </summary>
        public void OnBookmarkPrevious(int index)
        {
            if (DataSource.Count == 0)
                return;
            RowModel start = (GlobalCurrentItem == null) ? DataSource.Tail : GlobalCurrentItem;
            RowModel next = null;
            foreach (RowModel row in ModelHelper.ReverseIterateDetails(start, grid))
            {
                if (row != start && row.BookmarkIndex == index)
                {
                    next = row;
                    break;
                }
            }
            if (next == null)
            {
                Status.TempStatus = "Bookmark not found!";
                return;
            }
            SetGlobalCurrentItem(next, CurrentSelectionOptions.Clear);
        }

        /// <summary>
        /// Backward counterpart of OnBookmarkNext(): it stops at the first earlier row with any
        /// bookmark.
        /// </summary>
        public void OnBookmarkPrevious()
        {
            if (DataSource.Count == 0)
                return;
            RowModel start = (GlobalCurrentItem == null) ? DataSource.Tail : GlobalCurrentItem;
            RowModel next = null;
            foreach (RowModel row in ModelHelper.ReverseIterateDetails(start, grid))
            {
                if (row != start && row.HasBookmark)
                {
                    next = row;
                    break;
                }
            }
            if (next == null)
            {
                Status.TempStatus = "Bookmark not found!";
                return;
            }
            SetGlobalCurrentItem(next, CurrentSelectionOptions.Clear);
        }

        /// <summary>
        /// Replaces the selection with all rows in bookMarks.Matches.
        /// </summary>
        public void OnSelectBookmarks()
        {
            if (DataSource.Count == 0)
                return;
            SelectionHelper sh = new SelectionHelper();
            sh.ClearSelection(DataSource);
            sh.SelectItems(bookMarks.Matches, DataSource);
        }

        /// <summary>
        /// Clears the selection, then selects only the bookmarked rows whose index equals the given
        /// one.
        /// </summary>
        public void OnSelectBookmarks(int index)
        {
            if (DataSource.Count == 0)
                return;
            SelectionHelper sh = new SelectionHelper();
            sh.ClearSelection(DataSource);
            foreach (RowModel row in bookMarks.Matches)
            {
                if (row.BookmarkIndex == index)
                    sh.SelectItem(row, DataSource, false);
            }
        }

        /// <summary>
        /// Runs in two steps through AsyncHelper.RunAsync. fileAction reads the lines into the
        /// shared rows variable, and viewAction turns them into rows. The column set is looked up
        /// once, after RefreshColumns, and both steps use that same set.
        /// </summary>
        public void Load()
        {
            properties.ClearFileStatus();
            // A recent file may name a column set removed since; it then gets the default set.
            properties.RefreshColumns();
            FileHelper fh = new FileHelper();
            ColumnSet cs = ColumnSet.GetColumnSet(properties.ColumnSetId);
            IList<string> rows = null;
            Action fileAction = new Action(() =>
            {
                rows = fh.Load(properties.PathName, properties.FileStatus);
                return;
            });
            Action viewAction = new Action(() =>
            {
                RowCollection ds = new RowCollection();
                bool hasNotes = false;
                try
                {
                    // Quiet is on only while the rows are added and refreshed. The finally turns
                    // it off again even if parsing throws.
                    ds.Quiet = true;
                    ds.Columns = cs;
                    hasNotes = AddRows(rows, ds);
                    // The line strings are no longer needed once AddRows has parsed them into
                    // cells.
                    rows.Clear();
                    ModelHelper.RefreshModel(ds);
                } finally
                {
                    ds.Quiet = false;
                }
                // DataSource is assigned only after the new collection is complete, so the grid
                // never shows a partly filled collection. Bookmarks and finds are refreshed
                // afterwards, against the new rows.
                DataSource = ds;
                if (hasNotes)
                    ShowColumn("Notes");
                ModelHelper.RefreshBookmarks(this);
                ApplyFindChanges(this.Properties.Finds);
            });
            new AsyncHelper(this).RunAsync(fileAction, viewAction);
        }

        /// <summary>
        /// Parses each line into a RowModel. RefreshCells reports whether the line is level 0. A
        /// level-0 line, or the very first line, becomes a top-level row and the new parent, and
        /// any other line is added under the latest parent. For example, lines A(level 0), a1, a2,
        /// B(level 0) give top-level rows A and B, with a1 and a2 under A. Returns whether any row
        /// has notes, and appends bookmarked rows to bookMarks.Matches.
        /// </summary>
        bool AddRows(IList<string> rows, IRowCollection ds)
        {
            ModelHelper hlp = new ModelHelper(ds);
            bool hasNotes = false;
            RowModel parentRow = null;
            foreach (string row in rows)
            {
                RowModel dataRow = new RowModel();
                 bool level0 = hlp.RefreshCells(dataRow, row);
                 if (parentRow == null || level0)
                 {
                     parentRow = dataRow;
                     ds.AddItem(null, dataRow);
                 }
                 else
                     ds.AddItem(parentRow, dataRow);
                 // This is recomputed on every line, so a parent ends as Expanded once it has
                 // gained a child and stays None otherwise. For example, lines A, a1, B leave A
                 // Expanded and B None.
                 parentRow.ExpandState = (parentRow.SubItems.Count == 0) ? ExpandState.None : ExpandState.Expanded;
                 // Once one row with notes has been seen, the check is skipped for the rest of the
                 // lines.
                 if (!hasNotes)
                    hasNotes = !String.IsNullOrEmpty(dataRow.Notes);
                if (dataRow.HasBookmark)
                    bookMarks.Matches.Add(dataRow);
            }
            return hasNotes;
        }

        /// <summary>
        /// Compares the file length with FileStatus.Pos. An equal length means nothing new, so it
        /// returns at once. A shorter length marks the file status as an error and switches tailing
        /// off. A missing file or any other exception also stops tailing and shows a message.
        /// </summary>
        public void OnTailTick()
        {
            if (!properties.HasTail)
                return;
            if (properties.PathName == null)
                return;
            // Measured before new rows are added. If the offset equals the scrollable height, the
            // user is at the end; for example, offset 120 and height 120 mean atBottom is true.
            // Both values are cast to int, which drops any fractions.
            int offset = (int)ScrollViewer.VerticalOffset;
            int len = (int)ScrollViewer.ScrollableHeight;
            bool atBottom = (len == offset);
            try
            {
                FileInfo fi = new FileInfo(properties.PathName);
                if (fi.Length < properties.FileStatus.Pos)
                {
                    properties.FileStatus.Error = true;
                    properties.HasTail = false; //stop tailing
                    MessageBox.Show(properties.PathName + "\r\nTail stopped because the file is truncated.\r\nYou may try to close and reopen the file.", "File Error", MessageBoxButton.OK, MessageBoxImage.Warning);

                }
                if (fi.Length == properties.FileStatus.Pos)
                    return;
            }
            catch (FileNotFoundException)
            {
                MessageBox.Show(properties.PathName + "\r\nUnable to access file. Tail stopped", "File Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                properties.FileStatus.Error = true;
                properties.HasTail = false; //stop tailing
                return;
            }
            catch (Exception ex)
            {
                MessageBox.Show(properties.PathName + "\r\nUnable to access file. Tail stopped\r\n" + ex.Message, "File Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                properties.FileStatus.Error = true;
                properties.HasTail = false; //stop tailing
                return;
            }
            FileHelper fh = new FileHelper();
            // fh.Load receives the same FileStatus whose Pos was compared with the file length
            // above.
            IList<string> rows = fh.Load(properties.PathName, properties.FileStatus);
            int rowCount = rows.Count;
            if (rowCount == 0)
                return;
            
            // Capture the last row before appending. Matching then starts at its successor, so
            // only the new rows are searched again. When the view was empty, matching starts from
            // the Head taken after the append.
            RowModel tail = DataSource.Tail;
            AddRows(rows, DataSource);
            rows.Clear();

            ModelHelper.RefreshModel(DataSource, grid);
            ModelHelper.RefreshBookmarks(this);

            FindHelper fhl = new FindHelper();
            //only match new rows
            fhl.Match(this, tail == null ? DataSource.Head : tail.Next);

            // Adds the count of new rows to the old offset; for example, offset 500 with 20 new
            // rows scrolls to 520. It is queued at ContextIdle priority, so it runs after the
            // dispatcher has handled the layout work for the appended rows, and only if the view
            // was at the bottom before.
            Action scrollToEnd = new Action(() =>
            {
                // restore
                SetVerticalScrollOffset(offset + rowCount);
            });
            if (atBottom && rowCount != 0)
                Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, scrollToEnd);
        }

        /// <summary>
        /// Parses the text into lines and makes each one a row under the current item's parent.
        /// Each row is inserted right after the previous one, so the lines keep their order
        /// directly below the current item. For example, current X and lines p, q give X, p, q.
        /// Without a current item, the rows are added at top level. Unlike AddRows, every new row
        /// gets the same parent whatever its level. Any failure goes to ExceptionHandler under the
        /// given label.
        /// </summary>
        void InsertRows(string text)
        {
            try
            {
                RowModel first = null;
                RowModel last = null;
                FileHelper fh = new FileHelper();
                RowModel current = GlobalCurrentItem;
                // ds is the collection that holds the current item: its parent's SubItems, or
                // DataSource for a top-level row.
                IRowSet ds = ((current == null) || (current.Parent == null)) ? DataSource : current.Parent.SubItems;
                RowModel parent = (current == null) ? null : current.Parent;
                ModelHelper hlp = new ModelHelper(DataSource);
                IList<string> rows = fh.Load(text);
                bool hasNotes = false;
                foreach (string row in rows)
                {
                    RowModel dataRow = new RowModel(parent);
                    hlp.RefreshCells(dataRow, row);
                    if (!hasNotes)
                        hasNotes = !String.IsNullOrEmpty(dataRow.Notes);
                    if (dataRow.HasBookmark)
                        bookMarks.Matches.Add(dataRow);
                    if (first == null)
                        first = dataRow;
                    last = dataRow;
                    if (current == null)
                        DataSource.AddItem(parent, dataRow);
                    else
                        ds.InsertAfter(current, dataRow);
                    current = dataRow;
                }
                ModelHelper.RefreshModel(DataSource, grid);
                SelectionHelper sh = new SelectionHelper();
                // After the insert, the new block from first to last is selected, the markers are
                // redrawn, and the first new row becomes the current item.
                sh.SelectItems(first, last, grid);
                ModelHelper.RefreshMarkers(this);
                SetGlobalCurrentItem(first, CurrentSelectionOptions.Clear);
                if (hasNotes)
                    ShowColumn("Notes");
            }
            catch (Exception ex)
            {
                ExceptionHandler.Handle("FileHelper.PasteRows()", ex);
            }
        }

        /// <summary>
        /// Stores the finds on the properties, then FindHelper.Match(this) matches them against the
        /// whole view again.
        /// </summary>
        public void ApplyFindChanges(ObservableCollection<FindBase> finds)
        {
            Log.Info(this + ":Apply find changes");
            this.Properties.Finds = finds;
            FindHelper fh = new FindHelper();
            fh.Match(this);
        }

        /// <summary>
        /// If the new column set equals the current one, it is only assigned and the rows are kept.
        /// Otherwise the grid is hidden, sorting is dropped and DataSource is detached. The old
        /// rows' cells are parsed again under the new set into a new collection, which is then
        /// attached, and the finds are rerun. The finally shows the grid again on every path,
        /// including the early return.
        /// </summary>
        public void ApplyColumnChanges()
        {
            try
            {
                Log.Info(this + ":Apply col changes");
                properties.RefreshColumns();
                ColumnSet csNew = ColumnSet.GetColumnSet(this.Properties.ColumnSetId);
                if (csNew != null && ObjectHelper.IsEqual(csNew, DataSource.Columns))
                {
                    DataSource.Columns = csNew;
                    return;
                }
                grid.Visibility = Visibility.Hidden;
                _dataView.SortDescriptions.Clear();
                csNew = ColumnSet.GetColumnSet(this.Properties.ColumnSetId);
                IRowCollection oldDataSource = DataSource;
                DataSource = null;
                oldDataSource.Columns = csNew;
                ModelHelper hlp = new ModelHelper(oldDataSource);
                IRowCollection newDataSource = hlp.RefreshCells();
                ModelHelper.RefreshModel(newDataSource);
                DataSource = newDataSource;
                ApplyFindChanges(this.Properties.Finds);
            }
            finally
            {
                grid.Visibility = Visibility.Visible;
            }
            // For example, 5 top-level rows and 100 sub rows give a ratio of 0.05, which is below
            // 0.1 and triggers the warning.
            int topLevelCount = DataSource.Count;
            int subRowCount = DataSource.TotalRowCount - DataSource.Count;
            if (subRowCount != 0 && topLevelCount != 0 && (topLevelCount / (double)subRowCount) < 0.1)
                Status.TempStatus = this.Properties.PathName + " does not seem to follow column definition rules for group:" + DataSource.Columns.Name;
        }

        /// <summary>
        /// Builds two column lists: grid.Columns for rows and DetailConfigurations[0].Columns, held
        /// as headerColumns, for the detail level. Only the main list gets the expander column.
        /// Both lists get selection, index, bookmark, notes and the default column, and the loop
        /// adds the remaining columns only to the main list. The loop leaves out the set's last two
        /// columns; for example, a set of 5 columns adds the first 3 there. AdjustViewColumns runs
        /// before any GetViewColumn lookup, and the saved widths come from those lookups.
        /// </summary>
        public override void AddColumns(DataGridCollectionView view)
        {
            ColumnCollection headerColumns = grid.DetailConfigurations[0].Columns;
            ColumnCollection columns = grid.Columns;
            properties.AdjustViewColumns();
            columns.Add(CreateExpanderColumn(view));
            columns.Add(CreateSelectionColumn(view, false));
            headerColumns.Add(CreateSelectionColumn(view, true));

            columns.Add(CreateIndexColumn(view, false, false, properties.GetViewColumn(ColumnInfo.IndexId).Width));
            headerColumns.Add(CreateIndexColumn(view, false, true, properties.GetViewColumn(ColumnInfo.IndexId).Width));
            columns.Add(CreateBookmarkColumn(view, false));
            headerColumns.Add(CreateBookmarkColumn(view, true));
            columns.Add(CreateNotesColumn(view, false, DataSource.Columns.NotesColumn.Title, properties.GetViewColumn(ColumnInfo.NotesId).Width));
            headerColumns.Add(CreateNotesColumn(view, true, DataSource.Columns.NotesColumn.Title, properties.GetViewColumn(ColumnInfo.NotesId).Width));
            for (int i = 0; i < DataSource.Columns.Columns.Count - 2; i++)
            {
                ColumnInfo info = DataSource.Columns.Columns[i];
                columns.Add(CreateColumn(view, info.CellIndex, true, false, properties.GetViewColumn(info.Id).Width, info.Title, info.Id));
            }
            ColumnInfo def = DataSource.Columns.DefaultColumn;
            columns.Add(CreateColumn(view, def.CellIndex, true, false, properties.GetViewColumn(ColumnInfo.DefaultId).Width, def.Title, def.Id));
            headerColumns.Add(CreateColumn(view, def.CellIndex, true, true, properties.GetViewColumn(ColumnInfo.DefaultId).Width, def.Title, def.Id));
        }

        /// <summary>
        /// Starts at the current item or at Head. FindHelper decides what counts as the next match
        /// for the selected find. On a miss, only a temporary status is set.
        /// </summary>
        public void OnFindNext()
        {
            if (DataSource.Count == 0)
                return;
            Log.Info("Find Next:" + properties.SelectedFind);
            RowModel start = (GlobalCurrentItem == null) ? DataSource.Head : GlobalCurrentItem;
            FindHelper fh = new FindHelper();
            RowModel found = fh.FindNext(properties.SelectedFind, start, grid);
            if (found != null)
            {
                SetGlobalCurrentItem(found, CurrentSelectionOptions.Clear);
            }
            else
            {
                Status.TempStatus = "Find next match: No more matching rows.";
            }
        }

        /// <summary>
        /// Backward search for the selected find, starting at Tail when no item is current.
        /// </summary>
        public void OnFindPrevious()
        {
            if (DataSource.Count == 0)
                return;
            Log.Info("Find Previous:" + properties.SelectedFind);
            RowModel start = (GlobalCurrentItem == null) ? DataSource.Tail : GlobalCurrentItem;
            FindHelper fh = new FindHelper();
            RowModel found = fh.FindPrevious(properties.SelectedFind, start, grid);
            if (found != null)
            {
                SetGlobalCurrentItem(found, CurrentSelectionOptions.Clear);
            }
            else
            {
                Status.TempStatus = "Find previous match: No more matching rows.";

            }
        }

        /// <summary>
        /// Quick find uses the given Find instead of the selected one. Its expression text is used
        /// in the "not found" status.
        /// </summary>
        public void OnQuickFindNext(Find f)
        {
            if (DataSource.Count == 0)
                return;
            Log.Info("Quick Find Next:" + f);
            RowModel start = (GlobalCurrentItem == null) ? DataSource.Head : GlobalCurrentItem;
            FindHelper fh = new FindHelper();
            RowModel found = fh.QuickFindNext(f, start, grid);
            if (found != null)
            {
                SetGlobalCurrentItem(found, CurrentSelectionOptions.Clear);
            }
            else
            {
                Status.TempStatus = f.Exp.Text + " not found!";
            }
        }

        /// <summary>
        /// Backward quick find, starting at Tail when no item is current.
        /// </summary>
        public void OnQuickFindPrevious(Find f)
        {
            if (DataSource.Count == 0)
                return;
            Log.Info("Quick Find Previous:" + f);
            RowModel start = (GlobalCurrentItem == null) ? DataSource.Tail : GlobalCurrentItem;
            FindHelper fh = new FindHelper();
            RowModel found = fh.QuickFindPrevious(f, start, grid);
            if (found != null)
            {
                SetGlobalCurrentItem(found, CurrentSelectionOptions.Clear);
            }
            else
            {
                Status.TempStatus = f.Exp.Text + " not found!";
            }
        }

        public void OnSelectAllRows(object sender, RoutedEventArgs e)
        {
            Log.Info("Select All");
            SelectionHelper sh = new SelectionHelper();
            sh.SelectAll(DataSource);
        }

        public void OnInvertSelection(object sender, RoutedEventArgs e)
        {
            Log.Info("Invert Selection");
            SelectionHelper sh = new SelectionHelper();
            sh.InvertSelection(DataSource);
        }

        /// <summary>
        /// The Hide, Show, Delete and Bookmark variants below all run a select step first and then
        /// act on whatever is selected afterwards. This one selects through FindHelper.Select for a
        /// single find.
        /// </summary>
        public void OnSelectFindRows(FindBase fb)
        {
            Log.Info("select find rows:" + fb);
            FindHelper fh = new FindHelper();
            fh.Select(fb, DataSource);
        }

        public void OnHideFindRows(FindBase fb)
        {
            Log.Info("hide find rows:" + fb);
            this.OnSelectFindRows(fb);
            OnHideSelectedRows();
        }

        public void OnShowFindRows(FindBase fb)
        {
            Log.Info("show find rows:" + fb);
            this.OnSelectFindRows(fb);
            OnShowSelectedRows();
        }

        public void OnDeleteFindRows(FindBase fb)
        {
            Log.Info("delete find rows:" + fb);
            this.OnSelectFindRows(fb);
            OnDeleteSelectedRows(null, null);
        }

        /// <summary>
        /// Adds the current item to the selection again, but only when it exists and is visible.
        /// </summary>
        private void SelectCurrentRow()
        {
            if (GlobalCurrentItem != null && GlobalCurrentItem.Visible)
            {
                SelectionHelper sh = new SelectionHelper();
                sh.SelectItem(GlobalCurrentItem, DataSource, true);
            }
        }

        /// <summary>
        /// Passes index 0 through to OnAddBookmark, so index 0 removes bookmarks from the matched
        /// rows instead of adding them.
        /// </summary>
        public void OnBookmarkFindRows(FindBase fb, int index)
        {
            Log.Info("bookmark find rows:" + fb);
            this.OnSelectFindRows(fb);
            OnAddBookmark(index);
            SelectCurrentRow();
        }

        /// <summary>
        /// Uses FindHelper.SelectNotThis for a single find; the following variants act on the
        /// selection it leaves.
        /// </summary>
        public void OnSelectNotThisFindRows(FindBase fb)
        {
            Log.Info("select !find rows:" + fb);
            FindHelper fh = new FindHelper();
            fh.SelectNotThis(fb, DataSource);
        }

        public void OnHideNotThisFindRows(FindBase fb)
        {
            Log.Info("hide !find rows:" + fb);
            this.OnSelectNotThisFindRows(fb);
            OnHideSelectedRows();
        }

        public void OnShowNotThisFindRows(FindBase fb)
        {
            Log.Info("show !find rows:" + fb);
            this.OnSelectNotThisFindRows(fb);
            OnShowSelectedRows();
        }

        public void OnDeleteNotThisFindRows(FindBase fb)
        {
            Log.Info("delete !find rows:" + fb);
            this.OnSelectNotThisFindRows(fb);
            OnDeleteSelectedRows(null, null);
        }

        public void OnBookmarkNotThisFindRows(FindBase fb, int index)
        {
            Log.Info("bookmark !find rows:" + fb);
            this.OnSelectNotThisFindRows(fb);
            OnAddBookmark(index);
            SelectCurrentRow();
        }

        /// <summary>
        /// The "Any" variants pass all of the properties' finds to FindHelper in one call.
        /// </summary>
        public void OnSelectAnyFindRows()
        {
            Log.Info("select |find rows");
            FindHelper fh = new FindHelper();
            fh.SelectAny(properties.Finds, DataSource);
        }

        public void OnHideAnyFindRows()
        {
            Log.Info("hide |find rows");
            this.OnSelectAnyFindRows();
            OnHideSelectedRows();
        }

        public void OnShowAnyFindRows()
        {
            Log.Info("show |find rows");
            this.OnSelectAnyFindRows();
            OnShowSelectedRows();
        }

        public void OnDeleteAnyFindRows()
        {
            Log.Info("delete |find rows");
            this.OnSelectAnyFindRows();
            OnDeleteSelectedRows(null, null);
        }

        public void OnBookmarkAnyFindRows(int index)
        {
            Log.Info("bookmark |find rows");
            this.OnSelectAnyFindRows();
            OnAddBookmark(index);
            SelectCurrentRow();
        }

        /// <summary>
        /// The "NotAny" variants use FindHelper.SelectNotAny over all of the properties' finds.
        /// </summary>
        public void OnSelectNotAnyFindRows()
        {
            Log.Info("select !|find rows");
            FindHelper fh = new FindHelper();
            fh.SelectNotAny(properties.Finds, DataSource);
        }

        public void OnHideNotAnyFindRows()
        {
            Log.Info("hide !|find rows");
            this.OnSelectNotAnyFindRows();
            OnHideSelectedRows();
        }

        public void OnShowNotAnyFindRows()
        {
            Log.Info("show !|find rows");
            this.OnSelectNotAnyFindRows();
            OnShowSelectedRows();
        }

        public void OnDeleteNotAnyFindRows()
        {
            Log.Info("delete !|find rows");
            this.OnSelectNotAnyFindRows();
            OnDeleteSelectedRows(null, null);
        }

        public void OnBookmarkNotAnyFindRows(int index)
        {
            Log.Info("bookmark !|find rows");
            this.OnSelectNotAnyFindRows();
            OnAddBookmark(index);
            SelectCurrentRow();
        }

        /// <summary>
        /// Uses FindHelper.SelectCommon over all of the properties' finds.
        /// </summary>
        public void OnSelectCommonFindRows()
        {
            Log.Info("select common find rows");
            FindHelper fh = new FindHelper();
            fh.SelectCommon(properties.Finds, DataSource);
        }

        /// <summary>
        /// Removes one deleted row from the Matches of every Find in every FindBase, and from the
        /// bookmarks. Contains is checked before each Remove.
        /// </summary>
        void OnDelete(AsyncParam p, RowModel row)
        {
            foreach (FindBase fb in properties.Finds)
            {
                foreach (Find finder in fb.Finds)
                {
                    if (finder.Matches.Contains(row))
                    {
                        finder.Matches.Remove(row);
                    }
                }
            }
            if (bookMarks.Matches.Contains(row))
                bookMarks.Matches.Remove(row);
        }

        /// <summary>
        /// Also empties every find's Matches and the bookmark list, because the cleared rows no
        /// longer exist in the view.
        /// </summary>
        public void OnDeleteAllRows()
        {
            DataSource.Clear();
            DataSource.SelectedItems.Clear(); // Otherwise it will cause invalid reference later.
            foreach (FindBase fb in properties.Finds)
                foreach (Find finder in fb.Finds)
                {
                    finder.Matches.Clear();
                }
            this.bookMarks.Matches.Clear();
            DataSource.Refresh(); // otherwise datagrid will keep invalid reference
            ModelHelper.RefreshMarkers(this);
        }

        /// <summary>
        /// doAction walks p.ds and removes each selected row through the enumerator, then drops the
        /// row and its direct sub rows from the match lists. updateAction then clears the selection
        /// and refreshes the model and markers. AsyncHelper.Run receives the selected-row count
        /// together with both steps.
        /// </summary>
        public override void OnDeleteSelectedRows(Object sender, RoutedEventArgs re)
        {
            Log.Info("Delete rows");

            Action<AsyncParam> updateAction = (AsyncParam p) =>
            {
                SelectionHelper sh = new SelectionHelper();
                sh.ClearSelection(DataSource);
                ModelHelper.RefreshModel(p.ds, grid);
                ModelHelper.RefreshMarkers(this);
            };

            //update matches
            Action<AsyncParam> doAction = (AsyncParam p) =>
            {
                IRowEnumerator iter = p.ds.GetEnumerator(false);
                for (; iter.MoveNext(); )
                {
                    RowModel row = iter.Current;
                    if (row.Selected)
                    {
                        iter.Remove();
                        OnDelete(p, row);
                        foreach (RowModel subrow in row.SubItems)
                        {
                            OnDelete(p, subrow);
                        }
                    }
                }
            };

            AsyncHelper hlp = new AsyncHelper(this);
            hlp.Run(DataSource.SelectedRowCount, doAction, updateAction);
        }

        /// <summary>
        /// Sets View and MarkerBar to null on every find and on the bookmarks, so they stop
        /// pointing at this view. It also saves the ActualWidth of each column that has an Id into
        /// its ViewColumn, which is where AddColumns reads widths from.
        /// </summary>
        public void Dispose()
        {
            Log.Info("Dispose" + this);
            foreach (FindBase fb in properties.Finds)
            {
                fb.View = null;
                fb.MarkerBar = null;
                foreach (Find f in fb.Finds)
                {
                    f.View = null;
                    f.MarkerBar = null;
                }
            }
            bookMarks.MarkerBar = null;
            bookMarks.View = null;
            foreach (GridColumn col in grid.Columns)
            {
                if (col.Id != null)
                {
                    ViewColumn vc = properties.GetViewColumn(col.Id);
                    vc.Width = col.ActualWidth;
                }
            }
        }

        /// <summary>
        /// Sets Notes to an empty string on each row from IterateDetails(false).
        /// </summary>
        public void OnClearNotes()
        {
            foreach (RowModel row in DataSource.IterateDetails(false))
            {
                 row.Notes = "";
            }
        }


        /// <summary>
        /// Redraws the bookmark marker's selection mark after the base handling. The null check
        /// covers the MarkerBar that Dispose sets to null.
        /// </summary>
        public override void OnCurrentItemChanged()
        {
            base.OnCurrentItemChanged();
            if (bookMarks.MarkerBar != null)
                bookMarks.MarkerBar.DrawSelection();
        }

        /// <summary>
        /// A row with a parent gets SubRowContextMenu; a top-level row, or no row at all, gets
        /// RowContextMenu.
        /// </summary>
        protected override ContextMenu GetRowContextMenu(RowModel row)
        {
            ContextMenu cm = null;
            if (row != null && row.Parent != null)
                cm = (ContextMenu)this.FindResource("SubRowContextMenu");
            else
                cm = (ContextMenu)this.FindResource("RowContextMenu");
            return cm;
        }

        public override void OnSelectHiddenRows(object sender, RoutedEventArgs e)
        {
            Log.Info("Select hidden rows");
            OnSelectHiddenRows();
        }

        /// <summary>
        /// Joins the Text of the selected rows with CRLF, without a trailing newline; rows a and b
        /// give "a\r\nb". OnCopyRows does the same with RawText.
        /// </summary>
        public void OnCopyRowsWithFormating(object sender, RoutedEventArgs e)
        {
            Log.Info("copy rows with formating");

            if (DataSource.SelectedRowCount == 0)
                return;
            StringBuilder sb = new StringBuilder();
            int count = 0;
            foreach (RowModel row in DataSource.IterateDetails(true))
            {
                if (row.Selected)
                {
                    if (count++ == 0)
                        sb.Append(row.Text);
                    else
                        sb.Append("\r\n").Append(row.Text);
                }
            }
            Clipboard.SetText(sb.ToString());
        }

        public override void OnCopyRows(object sender, RoutedEventArgs e)
        {
            Log.Info("copy rows");

            if (DataSource.SelectedRowCount == 0)
                return;
            StringBuilder sb = new StringBuilder();
            int count = 0;
            foreach (RowModel row in DataSource.IterateDetails(true))
            {
                if (row.Selected)
                {
                    if (count++ == 0)
                        sb.Append(row.RawText);
                    else
                        sb.Append("\r\n").Append(row.RawText);
                }
            }
            Clipboard.SetText(sb.ToString());
        }

        /// <summary>
        /// Copies through the Text-based copy, then deletes the selected rows.
        /// </summary>
        public override void OnCutRows(object sender, RoutedEventArgs e)
        {
            Log.Info("cut rows");

            if (DataSource.SelectedRowCount == 0)
                return;
            OnCopyRowsWithFormating(null, null);
            OnDeleteSelectedRows(null, null);
        }

        public override void OnInsertRows(object sender, RoutedEventArgs e)
        {
            InsertRows("");
        }

        /// <summary>
        /// Does nothing unless the clipboard holds text; the text is then inserted after the
        /// current item.
        /// </summary>
        public override void OnPasteRows(object sender, RoutedEventArgs e)
        {
            if (!Clipboard.ContainsText())
                return;
            Log.Info("paste rows");
            string text = Clipboard.GetText();
            InsertRows(text);
        }

        public override void OnHideRows(object sender, RoutedEventArgs e)
        {
            Log.Info("hide rows");

            OnHideSelectedRows();
        }

        /// <summary>
        /// Sets Busy, then queues the display-index update and marker refresh with
        /// Dispatcher.BeginInvoke, so they run after the click handling returns. The finally clears
        /// Busy even if the refresh throws.
        /// </summary>
        public override void OnHeaderClicked(object sender, RoutedEventArgs re)
        {
            if (DataSource.Count == 0)
                return;
            Log.Info("Header clicked");
            MainWindow.Default.Busy = true;
            Action action = new Action(() =>
            {
                try
                {
                    ModelHelper.UpdateDisplayIndex(grid);
                    ModelHelper.RefreshMarkers(this);
                }
                finally
                {
                    MainWindow.Default.Busy = false;
                }
            });
            Dispatcher.BeginInvoke(action);
        }
    }
}
