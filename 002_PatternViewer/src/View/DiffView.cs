/*
 * Shows one side of a diff as a read-only grid. Diff colours the rows of both sides, then gives
 * each pane its rows and its status list. Each status list must line up index for index with its
 * rows, as DiffHelper.Align makes it, because SetColors and CopyDiffRows both read dr[i] for row
 * i. Copying leaves out padding rows.
 */
using System.Text;
using System.Windows;
using System.Windows.Controls;

using Xceed.Wpf.DataGrid;

using PatternViewer.Helper;
using PatternViewer.Model;

namespace PatternViewer.View
{
    /// <summary>
    /// One pane of the diff window: a read-only view of the original index and the compared text,
    /// each row coloured by its DiffResult status.
    /// </summary>
    public class DiffView : PatternViewBase
    {
        DiffResult result;

        public void Diff(DiffRowCollection ds1, DiffRowCollection ds2, DiffResult dr1, DiffResult dr2, DiffView other)
        {
            SetColors(ds1, dr1);
            SetColors(ds2, dr2);
            // One call sets up both panes: each keeps the status list of its own rows.
            result = dr1;
            other.result = dr2;
            DataSource = ds1;
            other.DataSource = ds2;
        }

        static void SetColors(DiffRowCollection ds, DiffResult dr)
        {
            for (int i = 0; i < ds.Count; i++)
            {
                // Unchanged rows keep their background; for example, statuses [Unchanged, Dummy]
                // colour only row 1.
                switch (dr[i])
                {
                    case DiffResult.Status.Added:
                        ds[i].Background = VisualHelper.ADD_BRUSH_COLOR;
                        break;
                    case DiffResult.Status.Removed:
                        ds[i].Background = VisualHelper.REMOVE_BRUSH_COLOR;
                        break;
                    case DiffResult.Status.Replaced:
                        ds[i].Background = VisualHelper.REPLACE_BRUSH_COLOR;
                        break;
                    case DiffResult.Status.Dummy:
                        ds[i].Background = VisualHelper.DUMMY_BRUSH_COLOR;
                        break;
                }
            }
        }

        /// <summary>
        /// Copies the compared text of the selected rows, one per line; padding rows are left out.
        /// </summary>
        public void CopyDiffRows()
        {
            // With nothing selected, the clipboard is left as it was rather than set to empty
            // text.
            if (DataSource.SelectedRowCount == 0)
                return;
            DiffRowCollection ds = (DiffRowCollection)DataSource;
            StringBuilder sb = new StringBuilder();
            int count = 0;
            for (int i = 0; i < ds.Count; i++)
            {
                if (ds[i].Selected && result[i] != DiffResult.Status.Dummy)
                {
                    // The separator goes only before the second and later rows. Two selected rows
                    // with a selected padding row between them give "a\r\nb", with no trailing
                    // break.
                    if (count++ != 0)
                        sb.Append("\r\n");
                    // Cell 1 holds the compared text; cell 0 holds the original index.
                    sb.Append(ds[i].Cells[1]);
                }
            }
            Clipboard.SetText(sb.ToString());
        }

        public override void OnCopyRows(object sender, RoutedEventArgs e)
        {
            CopyDiffRows();
        }

        public override void AddColumns(DataGridCollectionView view)
        {
            // Only the index and text columns, matching the three-cell rows GetRows builds; the
            // notes cell is not shown.
            grid.Columns.Add(CreateIndexColumn(view, true, false, 50));
            grid.Columns.Add(CreateColumn(view, 1, true, false, 1000, "Text", ColumnInfo.DefaultId));
        }

        /// <summary>
        /// Left empty, so a header click in a diff pane does nothing.
        /// </summary>
        public override void OnHeaderClicked(object sender, RoutedEventArgs re)
        {
        }

        protected override ContextMenu GetRowContextMenu(RowModel row)
        {
            return (ContextMenu)FindResource("ReadOnlyRowContextMenu");
        }
    }
}
