/*
 * Finds, highlights and selects rows using the regular expressions of Find objects, which are
 * grouped in FindBase sets. A full search (Match) runs as an asynchronous delegate and appends
 * matching rows and sub-rows to each selected Find's Matches collection. After each Find is
 * scanned, it is posted back to the dispatcher thread for display. FindNext, FindPrevious and the
 * Select methods later read those stored Matches, so they reflect only what the last search put
 * there. QuickFindNext and QuickFindPrevious instead test rows live through a TextMatcher, and
 * Matches splits one row's cells into highlighted text runs. The search and navigation methods set
 * MainWindow.Default.Busy while they work and clear it in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using PatternViewer.Model;
using Xceed.Wpf.DataGrid;
using PatternViewer.View;
using System.Windows.Controls;
using System.Text.RegularExpressions;
using System.Windows.Threading;
using log4net;

namespace PatternViewer.Helper
{
    /// <summary>
    /// Deriving from DispatcherObject ties Dispatcher to the thread that created this helper, which
    /// is where the background search posts its display calls.
    /// </summary>
    class FindHelper : DispatcherObject
    {
        ILog Log = LogManager.GetLogger(typeof(FindHelper));
        /// <summary>
        /// Splits every cell of the row into alternating Normal and Match runs for highlighting,
        /// followed by a Delimiter entry holding the cell's ending delimiter.
        /// </summary>
        public List<MatchText> Matches(IRowCollection dataSource, ICollection<FindBase> fss, RowModel row)
        {
            List<MatchText> texts = new List<MatchText>();
            if (row == null)
            {
                // A null row yields an empty list, so callers get no runs rather than an
                // exception.
                return texts;
            }
            ColumnSet dataColumns = dataSource.Columns;
            // Produces one group of runs per column, in column order, and each group ends with its
            // Delimiter entry.
            for (int i = 0; i < dataColumns.Columns.Count; i++)
            {
                // Collects hits from every selected Find of every set for this column. Hits from
                // different Finds, or hits that overlap, merge into one Match run, because
                // membership is tested per character below.
                List<Match> matches = new List<Match>();
                foreach (FindBase fs in fss)
                {
                    foreach (Find f in fs.GetSelectedFindList())
                    {
                        if (f.Selected)
                        {
                            // A new TextMatcher is built for each Find for each column; a Find
                            // restricted to another column contributes nothing here.
                            TextMatcher tm = new TextMatcher(f, dataColumns);
                            matches.AddRange(tm.Matches(row, i));
                        }
                    }
                }
                CellModel cell = dataColumns.GetCell(row, i);
                char[] charArray = cell.Content.ToCharArray();
                MatchText mt = new MatchText(MatchText.MatchType.Normal, "");
                StringBuilder sb = new StringBuilder();
                // Example: content "abcde" with one hit at Index 1, Length 2 gives Normal "a",
                // Match "bc", Normal "de", then the Delimiter entry.
                for (int j = 0; j < charArray.Length; j++)
                {
                    bool inMatch = false;
                    foreach (Match match in matches)
                    {
                        if (j >= match.Index && j < match.Index + match.Length)
                        {
                            inMatch = true;
                            break;
                        }
                    }
                    if (inMatch && mt.Type == MatchText.MatchType.Normal)
                    {
                        // Leaving a run closes it. The first entry may be an empty Normal run
                        // when a match begins at position 0.
                        mt.Text = sb.ToString();
                        sb.Length = 0;
                        texts.Add(mt);
                        mt = new MatchText(MatchText.MatchType.Match, "");
                    }
                    else if (!inMatch && mt.Type == MatchText.MatchType.Match)
                    {
                        mt.Text = sb.ToString();
                        sb.Length = 0;
                        texts.Add(mt);
                        mt = new MatchText(MatchText.MatchType.Normal, "");
                    }
                    sb.Append(charArray[j]);
                }
                // The run still open is always added, so empty content still produces one empty
                // Normal run before the Delimiter.
                mt.Text = sb.ToString();
                texts.Add(mt);
                texts.Add(new MatchText(MatchText.MatchType.Delimiter, cell.EndingDelimiter));
            }
            return texts;
        }

        /// <summary>
        /// Scans forward from start with every selected Find and appends hits to f.Matches without
        /// clearing it. The work runs asynchronously, so this method returns before any result
        /// exists; the overload below clears Matches first when a fresh result is wanted.
        /// </summary>
        public void Match(PatternViewBase view, RowModel start)
        {
            // Invoked on the dispatcher thread through Dispatcher.BeginInvoke once a Find's scan
            // is done.
            Action<Find> DisplayMatches = (f) =>
            {
                ModelHelper.DisplayFindResult(f, view);
            };

            PatternViewer.Model.Action a = () =>
            {
                // One try covers all Finds, so an exception also stops the Finds not yet scanned;
                // Busy is cleared in finally either way.
                try
                {
                    MainWindow.Default.Busy = true;
                    ObservableCollection<FindBase> finds = view.Properties.Finds;
                    foreach (FindBase fs in finds)
                    {
                        IList<Find> list = fs.GetSelectedFindList();
                        foreach (Find f in list)
                        {
                            ICollection<RowModel> matches = f.Matches;
                            TextMatcher tm = new TextMatcher(f, view.Columns);
                            IRowCollection dataSource = view.DataSource;
                            // A fresh enumerator for each Find restarts the scan at start.
                            IRowEnumerator e = dataSource.GetEnumerator(start, true);
                            while (e.MoveNext())
                            {
                                RowModel rm = e.Current;
                                // Rows before f.Start are skipped rather than ending the scan,
                                // because start may lie before the Find's range.
                                if (rm.Index >= f.Start)
                                {
                                    // An End of -1 leaves the range open. Otherwise the first row
                                    // past f.End ends this Find's scan, which relies on indices
                                    // rising along the enumeration.
                                    if (f.End != -1 && rm.Index > f.End)
                                    {
                                        break;
                                    }
                                    if (tm.Match(rm))
                                    {
                                        matches.Add(rm);
                                    }
                                    // Sub-items use the same range test and are checked even when
                                    // their parent did not match; the break below stops only this
                                    // row's sub-items.
                                    foreach (RowModel p in rm.SubItems)
                                    {
                                        if (p.Index >= f.Start)
                                        {
                                            if (f.End != -1 && p.Index > f.End)
                                            {
                                                break;
                                            }
                                            if (tm.Match(p))
                                            {
                                                matches.Add(p);
                                            }
                                        }
                                    }
                                }
                            }
                            // Display is posted per Find, so results appear one Find at a time
                            // while later Finds are still being scanned.
                            Dispatcher.BeginInvoke(DisplayMatches, f);
                        }
                    }
                }
                catch (Exception e)
                {
                    ExceptionHandler.Handle("FindHelper.Match()", e);
                }
                finally
                {
                    MainWindow.Default.Busy = false;
                }
            };
            // BeginInvoke queues the delegate for asynchronous execution; no callback is given and
            // its completion is never awaited.
            a.BeginInvoke(null, null);
        }

        //Match all finds for entire data source
        public void Match(PatternViewBase view)
        {
            // An empty source returns at once and leaves the earlier rows and Matches untouched.
            int rows = view.DataSource.TotalRowCount;
            if (rows == 0)
            {
                return;
            }
            // Rows are reset and each selected Find's Matches is cleared first, because the search
            // overload only appends.
            ModelHelper.ResetRows(view);

            ObservableCollection<FindBase> finds = view.Properties.Finds;
            foreach (FindBase fs in finds)
            {
                IList<Find> list = fs.GetSelectedFindList();
                foreach (Find f in list)
                {
                    f.Matches.Clear();
                }
            }
            // Starts at the first item, and results arrive asynchronously.
            Match(view, view.DataSource.GetItemAt(0));
        }

        //Method to get IRowCollection from grid
        IRowCollection GetDataSource(DataGridControl grid)
        {
            // ItemsSource must be a DataGridCollectionView over an IRowCollection; otherwise these
            // casts throw InvalidCastException.
            DataGridCollectionView view = (DataGridCollectionView)grid.ItemsSource;
            return (IRowCollection)view.SourceCollection;
        }

        /// <summary>
        /// Tests rows live with the Find's expression instead of reading stored Matches, so no
        /// prior full search is needed. Returns the first matching row after startRow in
        /// IterateDetails order, or null.
        /// </summary>
        public RowModel QuickFindNext(Find find, RowModel startRow, DataGridControl grid)
        {
            // There is no catch here, so exceptions reach the caller after finally clears Busy.
            try
            {
                MainWindow.Default.Busy = true;
                IRowCollection dataSource = this.GetDataSource(grid);
                TextMatcher tm = new TextMatcher(find, dataSource.Columns);
                foreach (RowModel rm in ModelHelper.IterateDetails(startRow, grid))
                {
                    // startRow itself is skipped, so calling again with the returned row moves on
                    // to the next hit.
                    if (rm != startRow && tm.Match(rm))
                    {
                        return rm;
                    }
                }
            }
            finally
            {
                MainWindow.Default.Busy = false;
            }
            return null;
        }

        /// <summary>
        /// Reverse counterpart of QuickFindNext over ReverseIterateDetails; exceptions are handled
        /// here and lead to a null result.
        /// </summary>
        public RowModel QuickFindPrevious(Find find, RowModel startRow, DataGridControl grid)
        {
            try
            {
                MainWindow.Default.Busy = true;
                IRowCollection dataSource = this.GetDataSource(grid);
                TextMatcher tm = new TextMatcher(find, dataSource.Columns);
                foreach (RowModel rm in ModelHelper.ReverseIterateDetails(startRow, grid))
                {
                    if (rm != startRow && tm.Match(rm))
                    {
                        return rm;
                    }
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.Handle("FindHelper.Match()", e);
            }
            finally
            {
                MainWindow.Default.Busy = false;
            }
            return null;
        }

        /// <summary>
        /// Navigates with the Matches stored by an earlier Match run. Returns the first row after
        /// startRow, in IterateDetails order, that any Find of obj.Finds contains; returns null
        /// when none follows or nothing is selected.
        /// </summary>
        public RowModel FindNext(FindBase obj, RowModel startRow, DataGridControl grid)
        {
            // This guard returns before Busy is set, so Busy keeps its current value.
            if (!obj.HasSelectedFinds)
            {
                return null;
            }
            MainWindow.Default.Busy = true;
            try
            {
                foreach (RowModel rm in ModelHelper.IterateDetails(startRow, grid))
                {
                    if (rm != startRow)
                    {
                        // Checks every Find in obj.Finds, not only the selected ones, using
                        // Contains on each Matches collection.
                        foreach (Find f in obj.Finds)
                        {
                            if (f.Matches.Contains(rm))
                            {
                                return rm;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.Handle("FindHelper.FindNext()", e);
            }
            finally
            {
                MainWindow.Default.Busy = false;
            }
            return null;
        }

        /// <summary>
        /// Reverse counterpart of FindNext, walking ReverseIterateDetails from startRow.
        /// </summary>
        public RowModel FindPrevious(FindBase obj, RowModel startRow, DataGridControl grid)
        {
            if (!obj.HasSelectedFinds)
            {
                return null;
            }
            MainWindow.Default.Busy = true;
            try
            {
                foreach (RowModel rm in ModelHelper.ReverseIterateDetails(startRow, grid))
                {
                    if (rm != startRow)
                    {
                        foreach (Find f in obj.Finds)
                        {
                            if (f.Matches.Contains(rm))
                            {
                                return rm;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.Handle("FindHelper.FindPrevious()", e);
            }
            finally
            {
                MainWindow.Default.Busy = false;
            }
            return null;
        }

        /// <summary>
        /// Lazily yields the selected Finds of all sets, set by set, in list order.
        /// </summary>
        IEnumerable<Find> IterateAny(ICollection<FindBase> finds)
        {
            foreach (FindBase set in finds)
            {
                IList<Find> selectedFinds = set.GetSelectedFindList();
                foreach (Find f in selectedFinds)
                {
                    yield return f;
                }
            }
        }

        /// <summary>
        /// Clears the selection, then selects the union of the Matches of obj's selected Finds.
        /// </summary>
        public void Select(FindBase obj, IRowCollection dataSource)
        {
            SelectionHelper sh = new SelectionHelper();
            sh.ClearSelection(dataSource);
            IList<Find> selectedFinds = obj.GetSelectedFindList();
            foreach (Find f in selectedFinds)
            {
                sh.SelectItems(f.Matches, dataSource);
            }
        }

        /// <summary>
        /// Same as Select, but the union spans the selected Finds of all sets.
        /// </summary>
        public void SelectAny(ICollection<FindBase> findSets, IRowCollection dataSource)
        {
            SelectionHelper sh = new SelectionHelper();
            sh.ClearSelection(dataSource);
            foreach (Find f in IterateAny(findSets))
            {
                sh.SelectItems(f.Matches, dataSource);
            }
        }

        /// <summary>
        /// Selects the rows matched by none of obj's selected Finds by inverting the union Select
        /// builds; Select clears first, so the inversion must come after it.
        /// </summary>
        public void SelectNotThis(FindBase obj, IRowCollection dataSource)
        {
            this.Select(obj, dataSource);
            SelectionHelper sh = new SelectionHelper();
            sh.InvertSelection(dataSource);
        }

        /// <summary>
        /// Selects rows found by every selected Find across all sets. When no Find is selected,
        /// matchedByAll stays false and nothing is selected.
        /// </summary>
        public void SelectCommon(ICollection<FindBase> findSets, IRowCollection dataSource)
        {
            SelectionHelper sh = new SelectionHelper();
            sh.ClearSelection(dataSource);
            // Each row is checked against every selected Find's stored Matches.
            foreach (RowModel rm in dataSource.IterateDetails(false))
            {
                bool matchedByAll = false;
                foreach (Find f in IterateAny(findSets))
                {
                    // Each Find overwrites the flag and the first miss breaks. Example: a row in
                    // the Matches of Finds A and B but not C ends with false at C.
                    matchedByAll = f.Matches.Contains(rm);
                    if (!matchedByAll)
                    {
                        break;
                    }
                }
                if (matchedByAll)

                {
                    sh.SelectItem(rm, dataSource, false);
                }
            }
        }

        /// <summary>
        /// Rows matched by no selected Find in any set: SelectAny's union, inverted.
        /// </summary>
        public void SelectNotAny(ICollection<FindBase> findSets, IRowCollection dataSource)
        {
            this.SelectAny(findSets, dataSource);
            SelectionHelper sh = new SelectionHelper();
            sh.InvertSelection(dataSource);
        }
    }
}
