using System.Collections.Generic;
using System.Windows.Data;
using PatternViewer.Model;
using Xceed.Wpf.DataGrid;

namespace PatternViewer.Helper
{
    /// <summary>
    /// Selects, hides and shows rows through the row collection, then refreshes it so the
    /// selected and hidden counts are published.
    /// </summary>
    public class SelectionHelper
    {
        public void ClearSelection(IRowCollection ds)
        {
            ds.ClearSelection();
            ds.Refresh();
        }

        public void SelectItem(RowModel row, IRowCollection ds, bool clearOthers)
        {
            if (clearOthers)
            {
                ds.ClearSelection();
            }
            ds.Select(row);
            ds.Refresh();
        }

        public void DeselectItem(RowModel row, IRowCollection ds)
        {
            ds.Unselect(row);
            ds.Refresh();
        }

        /// <summary>
        /// Adds the rows to the current selection.
        /// </summary>
        public void SelectItems(ICollection<RowModel> rows, IRowCollection ds)
        {
            foreach (RowModel row in rows)
            {
                ds.Select(row);
            }
            ds.Refresh();
        }

        /// <summary>
        /// Adds the rows from one row to the other in display order, either way round. With no
        /// starting row only the end row is selected.
        /// </summary>
        public void SelectItems(RowModel from, RowModel to, DataGridControl grid)
        {
            if (to == null)
            {
                return;
            }
            IRowCollection ds = (IRowCollection)((CollectionView)grid.ItemsSource).SourceCollection;
            List<RowModel> range = new List<RowModel>();
            if (from != null)
            {
                foreach (RowModel row in ModelHelper.IterateDetails(from, grid))
                {
                    range.Add(row);
                    if (row == to)
                    {
                        break;
                    }
                }
                if (!range.Contains(to))
                {
                    range.Clear();
                    foreach (RowModel row in ModelHelper.ReverseIterateDetails(from, grid))
                    {
                        range.Add(row);
                        if (row == to)
                        {
                            break;
                        }
                    }
                }
            }
            range.Add(to);
            SelectItems(range, ds);
        }

        /// <summary>
        /// Every row swaps its state, hidden rows included, so Show can bring back the hidden
        /// rows that end up selected.
        /// </summary>
        public void InvertSelection(IRowCollection ds)
        {
            foreach (RowModel row in ds.IterateDetails(false))
            {
                if (!row.Selected)
                {
                    ds.Select(row);
                }
                else
                {
                    ds.Unselect(row);
                }
            }
            ds.Refresh();
        }

        public void SelectAll(IRowCollection ds)
        {
            foreach (RowModel row in ds.IterateDetails(true))
            {
                ds.Select(row);
            }
            ds.Refresh();
        }

        /// <summary>
        /// The hidden rows become the selection and are shown, so the user can see them.
        /// </summary>
        public void SelectHiddenRows(IRowCollection ds)
        {
            ds.ClearSelection();
            foreach (RowModel row in ds.IterateDetails(false))
            {
                if (!row.Visible)
                {
                    ds.Show(row);
                    ds.Select(row);
                }
            }
            ds.Refresh();
        }

        /// <summary>
        /// The hidden rows leave the selection, so no later command acts on rows out of sight.
        /// </summary>
        public void HideSelectedRows(IRowCollection ds)
        {
            foreach (RowModel row in ds.SelectedItems)
            {
                ds.Hide(row);
            }
            ds.ClearSelection();
            ds.Refresh();
        }

        public void ShowSelectedRows(IRowCollection ds)
        {
            foreach (RowModel row in ds.SelectedItems)
            {
                ds.Show(row);
            }
            ds.Refresh();
        }
    }
}
