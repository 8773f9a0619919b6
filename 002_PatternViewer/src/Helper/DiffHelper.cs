using System;
using System.Collections;
using System.Collections.Generic;
using DifferenceEngine;
using PatternViewer.Model;
using PatternViewer.View;
using Action = PatternViewer.Model.Action;

namespace PatternViewer.Helper
{
    /// <summary>
    /// What to compare. A null column compares the whole line text; a null start row starts at
    /// the first row.
    /// </summary>
    public class DiffParam
    {
        public PatternView view1, view2;
        public ColumnInfo column1, column2;
        public RowModel start1, start2;
        public VariableSet vars;
        public uint maxLines;
        public bool includeHiddenRows;

        public override string ToString()
        {
            return String.Format("{0} [{1}] from {2}, {3} [{4}] from {5}, vars={6}, maxLines={7}, includeHiddenRows={8}",
                view1, column1, start1, view2, column2, start2, vars, maxLines, includeHiddenRows);
        }
    }

    /// <summary>
    /// The status of each row of one side of a diff, in display order. Dummy marks a padding row
    /// that faces a row only the other side has.
    /// </summary>
    public class DiffResult : List<DiffResult.Status>
    {
        public enum Status
        {
            Unchanged,
            Added,
            Removed,
            Replaced,
            Dummy
        }
    }

    public class DiffHelper
    {
        /// <summary>
        /// The rows are copied on the UI thread; the comparison runs on a pool thread and the diff
        /// window opens on the UI thread when it ends.
        /// </summary>
        public void Run(DiffParam p)
        {
            DiffRowCollection ds1 = GetRows(p.view1.DataSource, p.column1, p.start1, p.maxLines, p.includeHiddenRows);
            DiffRowCollection ds2 = GetRows(p.view2.DataSource, p.column2, p.start2, p.maxLines, p.includeHiddenRows);
            DiffResult dr1 = new DiffResult();
            DiffResult dr2 = new DiffResult();
            Exception error = null;
            MainWindow.Default.Busy = true;
            Action start = () =>
            {
                try
                {
                    Align(new TextDiff(ds1, ds2, p.vars).Match(), ds1, ds2, dr1, dr2);
                }
                catch (Exception e)
                {
                    error = e;
                }
            };
            Action end = () =>
            {
                MainWindow.Default.ClearProgress();
                MainWindow.Default.Busy = false;
                if (error != null)
                {
                    ExceptionHandler.Handle("DiffHelper.Run()", error);
                    return;
                }
                new DiffWindow(ds1, ds2, dr1, dr2, p.view1.Properties.Title, p.view2.Properties.Title).Show();
            };
            new AsyncHelper(p.view1).RunAsync(start, end);
        }

        /// <summary>
        /// Copies at most maxLines rows (sub-rows included) from start on. Each copy is indexed
        /// 0..n-1, as TextDiff requires, and holds the original index, the compared text and an
        /// empty notes cell.
        /// </summary>
        public static DiffRowCollection GetRows(IRowCollection source, ColumnInfo column, RowModel start, uint maxLines, bool includeHiddenRows)
        {
            DiffRowCollection rows = new DiffRowCollection();
            IEnumerable<RowModel> all = start == null ? source.IterateDetails(!includeHiddenRows) : source.IterateDetails(start, !includeHiddenRows);
            foreach (RowModel row in all)
            {
                if (rows.Count == maxLines)
                    break;
                string text = column == null ? row.RawText : row.Cells[column.CellIndex];
                rows.Add(new RowModel() { Index = rows.Count, Cells = new string[] { row.Index.ToString(), text, "" } });
            }
            return rows;
        }

        /// <summary>
        /// Gives each row of both sides its status from the report and inserts a padding row
        /// opposite each removed or added row, so that row i of ds1 faces row i of ds2. Rows are
        /// then indexed by their new position.
        /// </summary>
        public static void Align(ArrayList report, DiffRowCollection ds1, DiffRowCollection ds2, DiffResult dr1, DiffResult dr2)
        {
            foreach (DiffSpan span in report)
            {
                for (int i = 0; i < span.Length; i++)
                {
                    switch (span.Status)
                    {
                        case DiffStatus.Unchanged:
                            dr1.Add(DiffResult.Status.Unchanged);
                            dr2.Add(DiffResult.Status.Unchanged);
                            break;
                        case DiffStatus.Replaced:
                            dr1.Add(DiffResult.Status.Replaced);
                            dr2.Add(DiffResult.Status.Replaced);
                            break;
                        case DiffStatus.Deleted:
                            dr1.Add(DiffResult.Status.Removed);
                            dr2.Add(DiffResult.Status.Dummy);
                            break;
                        case DiffStatus.Added:
                            dr1.Add(DiffResult.Status.Dummy);
                            dr2.Add(DiffResult.Status.Added);
                            break;
                    }
                }
            }
            Pad(ds1, dr1);
            Pad(ds2, dr2);
        }

        static void Pad(DiffRowCollection ds, DiffResult dr)
        {
            for (int i = 0; i < dr.Count; i++)
            {
                if (dr[i] == DiffResult.Status.Dummy)
                    ds.Insert(i, new RowModel() { Cells = new string[] { "", "", "" } });
                ds[i].Index = i;
            }
        }
    }
}
