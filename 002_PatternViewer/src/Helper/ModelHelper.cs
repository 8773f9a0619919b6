/*
 * Turns raw text lines into grid cells and keeps the row tree, its indexes and the marker bars in
 * step with an Xceed DataGridControl. The instance RefreshCells splits one line by the column
 * layout. The parameterless RefreshCells rebuilds a whole collection and files lines that fail to
 * parse under the last row that parsed. RefreshModel then renumbers Index and DisplayIndex, taking
 * the latter from the grid's visible order through IterateDetails. The iterators walk rows in
 * display order, forward or backward, and the marker helpers color rows, create and draw marker
 * bars, and map a marker click back to a row by its DisplayIndex.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Data;
using System.Windows.Controls;
using Xceed.Wpf.DataGrid;
using PatternViewer.View;
using PatternViewer.Model;

namespace PatternViewer.Helper
{
    public class ModelHelper
    {
        private IRowCollection dataSource;
        private int cellCount;
        public ModelHelper(IRowCollection dataSource)
        {
            this.dataSource = dataSource;
            // The cell count is read once here, so it reflects the column layout as it was when
            // this instance was built.
            cellCount = dataSource.Columns.CellCount;
        }

        #region RefreshCells
        /// <summary>
        /// Cuts the first length characters off remainder and returns them. If length is negative
        /// or longer than the text, the whole remainder is returned and remainder becomes null,
        /// which the next Split call rejects with an exception. Example: Split(3) on "abcdef"
        /// returns "abc" and leaves "def", Split(9) on "abc" returns "abc" and leaves null, while
        /// Split(3) on "abc" leaves "" rather than null.
        /// </summary>
        public static string Split(int length, ref string remainder)
        {
            if (remainder == null) throw new Exception("Internal Error while trying to parse text");
            string result;
            if (remainder.Length < length || length < 0)
            {
                result = remainder;
                remainder = null;
                return result;
            }
            result = remainder.Substring(0, length);
            remainder = remainder.Substring(length);
            return result;
        }

        /// <summary>
        /// Fills row.Cells using this layout: each column before the default column gives two cells
        /// (its data, then a delimiter or ""). The second-to-last cell holds the unparsed rest of
        /// the line, and the last cell holds the notes. Returns false if the line does not fit the
        /// columns, and the caller then attaches the row as a child of the previous row that
        /// parsed.
        /// </summary>
        public bool RefreshCells(RowModel row, string line)
        {
            #region handle the bookmark stuff
            // handle the bookmark stuff
            
            string remainder = line;
            string dataLine = line;
            string notes = "";
            // LastIndexOf means only the final separator starts the notes, and any earlier
            // separators stay part of the data.
            int index = line.LastIndexOf(ColumnInfo.NOTES_SEPERATOR);
            uint result = 0;
            if (index != -1)
            {
                remainder = line.Substring(0, index);
                dataLine = remainder;
                notes = line.Substring(index + 1);
                if (notes.Length > 0)
                {
                    if (result > 5)//marker Legend Index
                    {
                        result = 0;
                    }
                    // A leading digit of the notes is the bookmark index. "3fix" gives index 3 and
                    // notes "fix", while "9fix" strips the 9 but resets the index to 0. When the
                    // first character is not a digit, TryParse leaves result at 0 and the notes
                    // are kept whole.
                    if (uint.TryParse(notes.Substring(0, 1), NumberStyles.None, null, out result)) // strip out a single digit
                    {
                        if (result > 6)//marker Legend Index
                        {
                            result = 0;
                        }
                        notes = notes.Substring(1);
                    }
                }
            }
            #endregion


            ObservableCollection<ColumnInfo> columns = dataSource.Columns.Columns;
            String[] values = new string[cellCount];
            int cellIndex = -1;
            bool ok = true;
            // The last column is left out of the loop, because its cell, the last one, gets the
            // notes after the loop.
            for (int cnt = 0; cnt < columns.Count - 1; cnt++)
            {
                String data = "";
                try
                {
                    ColumnInfo column = columns[cnt];
                    // The default column takes whatever text is left, unparsed.
                    if (cnt == columns.Count - 2) // default column
                    {
                        // A Fixed column longer than the line leaves remainder null.
                        values[++cellIndex] = remainder ?? "";
                        break;
                    }
                    // If the text runs out before the default column, the line does not match the
                    // layout.
                    if (String.IsNullOrEmpty(remainder))
                    {
                        ok = false;
                        break;
                    }
                    if (column.Type == ColumnInfo.ColumnType.Fixed)
                    {
                        // A Fixed column takes exactly Width characters. A shorter remainder is
                        // taken whole and becomes null, which ends the parse at the next column
                        // unless that one is the default column.
                        data = Split(column.Width, ref remainder);
                        values[++cellIndex] = data;
                        values[++cellIndex] = "";
                    }
                    else if (column.Type == ColumnInfo.ColumnType.PreRegEx)
                    {
                        Match match = column.Exp.RegEx.Match(remainder);
                        // A PreRegEx column must match at the very start of the remainder, and a
                        // match found further in means the line does not fit.
                        if (match.Success && match.Index == 0)
                        {
                            data = Split(match.Length, ref remainder);
                            values[++cellIndex] = data;
                            values[++cellIndex] = "";
                        }
                        else
                        {
                            ok = false;
                            break;
                        }
                    }
                    else if (column.Type == ColumnInfo.ColumnType.PostRegEx)
                    {
                        Match match = column.Exp.RegEx.Match(remainder);
                        if (match.Success)
                        {
                            // A PostRegEx match acts as a delimiter, and the data is the text
                            // before it. Example: remainder "abc, def" with a match ", " at index
                            // 3 gives data "abc", delimiter cell ", " and remainder "def". With
                            // IncludeDelimiter the data is "abc, " and the delimiter cell is "".
                            int dataLength = match.Index;
                            if (column.IncludeDelimiter)
                            {
                                dataLength += match.Length;
                            }

                            data = Split(dataLength, ref remainder);
                            if (!column.IncludeDelimiter)
                            {
                                string delimiter = Split(match.Length, ref remainder);
                                values[++cellIndex] = data;
                                values[++cellIndex] = delimiter;
                            }
                            else
                            {
                                values[++cellIndex] = data;
                                values[++cellIndex] = "";
                            }
                        }
                        else
                        {
                            ok = false;
                            break;
                        }
                    }
                    else
                    {
                        throw new Exception("Internal Error splitting columns");
                    }
                }
                catch (Exception e)
                {
                    // The error is reported and the loop goes on with the next column, so a column
                    // that throws leaves its cells unset and ok unchanged.
                    ExceptionHandler.Handle("Exception while refreshing row:Index=" + cnt + ";remainder=" + remainder, e);
                }
            }
            if (!ok)
            {
                // On a failed parse every cell is blanked and the whole line minus the notes goes
                // into the default column's cell, so the text is still shown.
                for (int cnt = 0; cnt < values.Length; cnt++)
                {
                    values[cnt] = "";
                }
                values[values.Length - 2] = dataLine;
            }
            values[values.Length - 1] = notes;

            row.Cells = values;
            // The bookmark index ends up between 0 and 6, and 0 when the notes carry no digit.
            row.BookmarkIndex = (int)result;//ugly but needed to support ExpandoObject
            return ok;
        }

        /// <summary>
        /// Builds a new RowCollection from dataSource and moves each top-level row out of
        /// dataSource as it goes. A line that parses, and always the first line, becomes a
        /// top-level row, and a line that fails becomes a child of the last top-level row. Example:
        /// lines A (parses), B (fails), C (parses) give A with child B, then C.
        /// </summary>
        public RowCollection RefreshCells()
        {
            RowCollection result = new RowCollection();
            try
            {
                result.Columns = dataSource.Columns;
                RowModel lastRow = null;
                // Quiet is set on both collections for the rebuild and is cleared in the finally
                // block, even when an exception escapes.
                dataSource.Quiet = true;
                result.Quiet = true;
                IRowEnumerator rows = (IRowEnumerator)((IEnumerable<RowModel>)dataSource).GetEnumerator();
                while (rows.MoveNext())
                {
                    RowModel row = rows.Current;
                    // The row is taken out of the source through the enumerator before it is added
                    // to the result.
                    rows.Remove();
                    bool setParent = RefreshCells(row, row.Text);
                    if (lastRow == null || setParent)
                    {
                        lastRow = row;
                        result.AddItem(null, row);
                    }
                    else
                    {
                        result.AddItem(lastRow, row);
                    }
                    // Existing children are parsed again too. One that now parses is promoted to
                    // top level and becomes lastRow. One that fails stays under its row only while
                    // lastRow is still that row, and otherwise moves under lastRow so it follows
                    // it.
                    IRowEnumerator subItems = (IRowEnumerator)((IEnumerable<RowModel>)row.SubItems).GetEnumerator();
                    while (subItems.MoveNext())
                    {
                        RowModel subItem = subItems.Current;
                        bool subSetParent = RefreshCells(subItem, subItem.Text);
                        if (subSetParent)
                        {
                            subItems.Remove();
                            result.AddItem(null, subItem);
                            lastRow = subItem;
                        }
                        else
                        {
                            // lastRow also differs from row when row itself failed and was filed
                            // under an earlier row, and then all of row's children move there as
                            // well.
                            if (lastRow != row)
                            {
                                subItems.Remove();
                                result.AddItem(lastRow, subItem);
                            }
                        }
                    }
                    // Only the last top-level row touched in this pass gets its expand state here,
                    // and it is Expanded exactly when it now has children.
                    lastRow.ExpandState = lastRow.SubItems.Count == 0 ? ExpandState.None : ExpandState.Expanded;
                }
            }
            finally
            {
                dataSource.Quiet = false;
                result.Quiet = false;
            }
            return result;
        }
        #endregion

        #region RefreshModel
        /// <summary>
        /// Numbers rows depth-first, each parent followed by its children, and gives Index and
        /// DisplayIndex the same value. Example: A with two children, then B, gives A=0, the
        /// children 1 and 2, and B=3. Parents with children become Expanded and all children None.
        /// </summary>
        public static void RefreshModel(IRowCollection dataSource)
        {
            int index = 0;
            foreach (RowModel row in dataSource)
            {
                row.Index = index;
                row.DisplayIndex = index++;
                row.ExpandState = row.SubItems.Count == 0 ? ExpandState.None : ExpandState.Expanded;
                foreach (RowModel child in row.SubItems)
                {
                    child.Index = index;
                    child.DisplayIndex = index++;
                    child.ExpandState = ExpandState.None;
                }
            }
            // Refresh runs once, after every index and state has been set.
            dataSource.Refresh();
        }

        /// <summary>
        /// Index is numbered depth-first as in the overload above, but DisplayIndex comes from the
        /// order the grid shows, through UpdateDisplayIndex. An existing Expanded or collapsed
        /// state is kept, and only None is changed.
        /// </summary>
        public static void RefreshModel(IRowCollection dataSource, DataGridControl grid)
        {
            int index = 0;
            foreach (RowModel row in dataSource)
            {
                row.Index = index++;
                if (row.SubItems.Count == 0)
                {
                    if (row.HasDetails)
                    {
                        // A row left with no children has any open details closed in the grid
                        // before its state becomes None.
                        grid.CollapseDetails(row);
                    }
                    row.ExpandState = ExpandState.None;
                }
                else
                {
                    if (row.ExpandState == ExpandState.None)
                    {
                        row.ExpandState = ExpandState.Expanded;
                    }

                }
                foreach (RowModel child in row.SubItems)
                {
                    child.Index = index++;
                    child.ExpandState = ExpandState.None;
                }
            }
            // DisplayIndex is assigned only after Index and the expand states are settled, and
            // before the collection refreshes.
            ModelHelper.UpdateDisplayIndex(grid);
            dataSource.Refresh();
        }

        private static CollectionView GetChildCollectionView(RowModel row, DataGridControl grid)
        {
            // Only the grid's first detail configuration is used. Null means the grid has no child
            // context for the row, and the iterators then fall back to the row's SubItems.
            DataGridContext childContext = grid.GetChildContext(row, grid.DetailConfigurations[0]);
            if (childContext == null)
            {
                return null;
            }
            return childContext.Items;
        }
        #endregion



        #region Iterators
        /// <summary>
        /// Yields rows in the order the grid shows them, starting with start itself. For a child
        /// start, its remaining siblings come first, and then the walk resumes at the top-level row
        /// after its parent. Each top-level row is followed by its children, taken from the grid's
        /// child view when there is one and otherwise from SubItems. As an iterator, none of this
        /// runs, including the checks, until enumeration begins.
        /// </summary>
        public static IEnumerable<RowModel> IterateDetails(RowModel start, DataGridControl grid)
        {
            CollectionView dataSource = (CollectionView)grid.ItemsSource;
            Util.NotNull(dataSource, "DataSource", "IterateRow");
            if (dataSource.Count != 0)
            {
                int dataSourceIndex;
                if (start.Parent == null)
                {
                    dataSourceIndex = dataSource.IndexOf(start);
                }
                else
                {
                    dataSourceIndex = dataSource.IndexOf(start.Parent);
                    CollectionView childSource = GetChildCollectionView(start.Parent, grid);
                    int startIndex = childSource.IndexOf(start);
                    if (startIndex < 0)
                    {
                        throw new Exception("Internal Error:startIndex < 0");
                    }
                    for (int cnt = startIndex; cnt < childSource.Count; cnt++)
                    {
                        yield return (RowModel)childSource.GetItemAt(cnt);
                    }
                    dataSourceIndex += 1;
                }
                int nextIndex = dataSourceIndex;
                // A top-level start that is not in the view gives -1 from IndexOf and throws here.
                if (nextIndex < 0)
                {
                    throw new Exception("Internal Error:nextIndex out of range:" + nextIndex);
                }
                for (int cnt = nextIndex; cnt < dataSource.Count; cnt++)
                {
                    RowModel parent = (RowModel)dataSource.GetItemAt(cnt);
                    yield return parent;

                    // iterate children
                    CollectionView childSource = GetChildCollectionView(parent, grid);
                    if (childSource != null)
                    {
                        foreach (RowModel child in childSource)
                        {
                            yield return child;
                        }
                    }
                    else
                    {
                        IRowEnumerator e = parent.SubItems.GetEnumerator(true);
                        while (e.MoveNext())
                        {
                            yield return e.Current;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Yields the reverse of IterateDetails from start. For a child start it yields start and
        /// its earlier siblings, last first, and then the parent. After each top-level row come the
        /// previous top-level row's children, last first, and then that row, because going forward
        /// children follow their parent. Unlike the forward walk, a top-level start missing from
        /// the view gives -1 and yields nothing.
        /// </summary>
        public static IEnumerable<RowModel> ReverseIterateDetails(RowModel start, DataGridControl grid)
        {
            CollectionView dataSource = (CollectionView)grid.ItemsSource;
            Util.NotNull(dataSource, "DataSource", "IterateRow");
            if (dataSource.Count != 0)
            {
                int dataSourceIndex;
                if (start.Parent == null)
                {
                    dataSourceIndex = dataSource.IndexOf(start);
                }
                else
                {
                    CollectionView childSource = GetChildCollectionView(start.Parent, grid);
                    int startIndex = childSource.IndexOf(start);
                    if (startIndex < 0)
                    {
                        throw new Exception("Internal Error:startIndex < 0");
                    }
                    for (int cnt = startIndex; cnt >= 0; cnt--)
                    {
                        yield return (RowModel)childSource.GetItemAt(cnt);
                    }
                    dataSourceIndex = dataSource.IndexOf(start.Parent);
                }
                for (int cnt = dataSourceIndex; cnt >= 0; cnt--)
                {
                    RowModel parent = (RowModel)dataSource.GetItemAt(cnt);
                    yield return parent;
                    // The first top-level row has no earlier row whose children could precede it,
                    // so the walk ends here.
                    if (cnt == 0) break;
                    // iterate children
                    parent = (RowModel)dataSource.GetItemAt(cnt - 1);
                    CollectionView childSource = GetChildCollectionView(parent, grid);
                    if (childSource != null)
                    {
                        for (int child = childSource.Count - 1; child >= 0; child--)
                        {
                            yield return (RowModel)childSource.GetItemAt(child);
                        }
                    }
                    else
                    {
                        IReverseRowEnumerator e = parent.SubItems.GetReverseEnumerator(true);
                        while (e.MoveNext())
                        {
                            yield return e.Current;
                        }
                    }
                }
            }
        }
        #endregion

        #region Updates
        /// <summary>
        /// Numbers DisplayIndex from 0 across the rows that IterateDetails yields from the first
        /// row. A null or empty ItemsSource leaves all indexes as they are.
        /// </summary>
        public static void UpdateDisplayIndex(DataGridControl grid)
        {
            int index = -1;
            CollectionView dataSource = (CollectionView)grid.ItemsSource;
            if (dataSource == null)
            {
                return;
            }
            if (dataSource.Count == 0)
            {
                return;
            }
            RowModel firstRow = (RowModel)(dataSource.GetItemAt(0));
            foreach (RowModel row in ModelHelper.IterateDetails(firstRow, grid))
            {
                row.DisplayIndex = ++index;
            }
        }
        #endregion

        #region MarkerBar stuff
        public static void RefreshBookmarks(PatternView view)
        {
            view.BookMarks.MarkerBar.Draw();
        }

        public static void RefreshMarkers(PatternViewBase view)
        {
            if (view.grid != null)
            {
                // DisplayIndex is renumbered before any bar draws, so each bar works from the
                // current order. Without a grid the existing indexes are used.
                UpdateDisplayIndex(view.grid);
            }
            foreach (MarkerBar mBar in view.Markerbars)
            {
                mBar.Draw();
            }
        }

        public static void MarkerClicked(int index, PatternViewBase view)
        {
            try
            {
                MainWindow.Default.Busy = true;
                if (view.DataSource.Count == 0) return;
                // An index past the end is clamped to the last row shown (display indexes, like
                // the bar's scale, count visible rows). Busy is reset in the finally block,
                // including on the early return.
                if (index >= view.VisibleRowCount)
                {
                    index = view.VisibleRowCount - 1;
                }
                RowModel row = null;
                // A linear search by DisplayIndex, so it relies on UpdateDisplayIndex having
                // numbered the rows in the current order.
                foreach (RowModel r in view.DataSource.IterateDetails(true))
                {
                    if (r.DisplayIndex == index)
                    {
                        row = r;
                        break;
                    }
                }
                if (row == null)
                {
                    // An index that matches no row, such as a negative one, ends up at the handler
                    // below.
                    throw new Exception("Unable to find row for:" + index);
                }
                view.SetGlobalCurrentItem(row, CurrentSelectionOptions.ClearIfNotSelected);
            }
            catch (Exception e)
            {
                ExceptionHandler.Handle("Exception on MarkerClicked", e);
            }
            finally
            {
                MainWindow.Default.Busy = false;
            }
        }

        /// <summary>
        /// Resets the color of a row back to the default
        /// </summary>
        /// <param name="row"></param>
        private static void ResetRow(RowModel row)
        {
            row.Background = RowModel.DefaultBackground;
            row.Foreground = RowModel.DefaultForeground;
        }

        /// <summary>
        /// Resets the color of all rows in view to the default
        /// </summary>
        /// <param name="view"></param>
        public static void ResetRows(PatternViewBase view)
        {
            try
            {
                // MarkerBar references on finds and their sub-finds are cleared too, so
                // DisplayFindResult creates fresh bars the next time it runs.
                view.ClearMarkerBarPanel();
                foreach (RowModel row in view.DataSource.IterateDetails(false))
                {
                    ResetRow(row);
                }
                foreach(FindBase find in view.Properties.Finds)
                {
                    find.MarkerBar = null;
                    foreach (Find subFind in find.Finds)
                    {
                        if (subFind.MarkerBar != null)
                        {
                            subFind.MarkerBar = null;

                        }
                    }
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.Handle("MarkerHelper.ResetRows()", e);
            }
        }

        /// <summary>
        /// Colors every match of find and shows its marker bar. When the parent shares its bar, one
        /// bar is created once on the parent and serves all its finds, and otherwise the find gets
        /// its own bar. The bar is added to the view only if it is not there yet, and it is then
        /// redrawn.
        /// </summary>
        public static void DisplayFindResult(Find find, PatternViewBase view)
        {
            try
            {
                if (find.Parent != null && find.Parent.ShareMarkerbar)
                {
                    if (find.Parent.MarkerBar == null)
                    {
                        view.CreateMarkerBar(find.Parent, "/View/images/findfolder16.png", (ContextMenu)MainWindow.Default.FindResource("FindMarkerContextMenu"));
                    }
                }
                else if (find.MarkerBar == null)
                {
                    view.CreateMarkerBar(find, "/View/images/find16.png", (ContextMenu)MainWindow.Default.FindResource("FindMarkerContextMenu"));
                }
                IMarkerBar mBar = (find.Parent != null && find.Parent.ShareMarkerbar) ? find.Parent.MarkerBar : find.MarkerBar;
                foreach (RowModel row in find.Matches)
                {
                    row.Background = find.Background;
                    row.Foreground = find.Foreground;
                }
                if (!view.HasMarkerBar(mBar))
                {
                    view.AddMarkerBar(mBar);
                }
                mBar.Draw();
            }
            catch (Exception e)
            {
                ExceptionHandler.Handle("MarkerHelper.DisplayResult()", e);
            }
        }
        #endregion
    }
}
