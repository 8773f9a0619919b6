/*
 * A flat list of rows that tracks which rows are selected and counts the hidden ones. Rows are
 * shown, hidden, selected and unselected by setting flags on each RowModel, and selected rows are
 * also kept in a set so they can be counted and cleared quickly. HiddenRowCount is only recomputed
 * when Refresh runs. Tree navigation, enumerators, insertion and reverse iteration throw
 * NotSupportedException, so callers can only use indexing, IterateDetails(bool) and the selection
 * and visibility methods.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;

namespace PatternViewer.Model
{
    public class DiffRowCollection : List<RowModel>, IRowCollection
    {
        /// <summary>
        /// Holds the rows marked selected; a HashSet means selecting the same row twice still
        /// counts it once in SelectedRowCount.
        /// </summary>
        readonly HashSet<RowModel> selectedItems = new HashSet<RowModel>();

        public event PropertyChangedEventHandler PropertyChanged;

        private ColumnSet cols;
        public ColumnSet Columns { get { return cols; } set { cols = value; } }
        /// <summary>
        /// Always equals the current list length, unlike HiddenRowCount, which can be out of date.
        /// </summary>
        public int TotalRowCount { get { return Count; } }

        private int hiddenRows;
        /// <summary>
        /// Cached value; it stays stale after Show or Hide until Refresh recounts it.
        /// </summary>
        public int HiddenRowCount { get { return hiddenRows; } }

        public int SelectedRowCount { get { return selectedItems.Count; } }

        public IRowEnumerator GetEnumerator(bool skipInvisibleRows)
        {
            throw new NotSupportedException();
        }

        public IRowEnumerator GetEnumerator(RowModel start, bool skipInvisibleRows)
        {
            throw new NotSupportedException();
        }

        public bool Quiet
        {
            set { throw new NotSupportedException(); }
        }

        public ICollection<RowModel> SelectedItems
        {
            get { return selectedItems; }
        }

        /// <summary>
        /// Ignores skipInvisibleRows and returns every row, hidden ones included, in list order.
        /// </summary>
        public IEnumerable<RowModel> IterateDetails(bool skipInvisibleRows)
        {
            return this;
        }

        public IEnumerable<RowModel> IterateDetails(RowModel start, bool skipInvisibleRows)
        {
            throw new NotSupportedException();
        }

        public bool ContainsChild(RowModel row)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Recounts hidden rows by walking the whole list, e.g. 10 rows of which 3 have Visible
        /// false gives 3.
        /// </summary>
        public void Refresh()
        {
            hiddenRows = 0;
            foreach (RowModel row in this)
            {
                if (!row.Visible) hiddenRows++;
            }
        }

        public void Show(RowModel row)
        {
            row.Visible = true;
        }

        public void Hide(RowModel row)
        {
            row.Visible = false;
        }

        public void Select(RowModel row)
        {
            row.Selected = true;
            selectedItems.Add(row);
        }

        public void Unselect(RowModel row)
        {
            row.Selected = false;
            selectedItems.Remove(row);
        }

        /// <summary>
        /// Flags are reset first and the set is emptied afterwards, because clearing inside the
        /// loop would change the set while it is being enumerated.
        /// </summary>
        public void ClearSelection()
        {
            foreach (RowModel row in selectedItems)
            {
                row.Selected = false;
            }
            selectedItems.Clear();
        }

        public RowModel Head
        {
            get { throw new NotSupportedException(); }
        }

        public RowModel Tail
        {
            get { throw new NotSupportedException(); }
        }

        public RowModel GetItemAt(int index)
        {
            return this[index];
        }

        public void InsertAfter(RowModel previousItem, RowModel row)
        {
            throw new NotSupportedException();
        }

        public void AddItem(RowModel parent, RowModel item)
        {
            throw new NotSupportedException();
        }

        public IRowEnumerator GetEnumerator(RowModel start)
        {
            throw new NotSupportedException();
        }

        public void Clear(bool quiet)
        {
            throw new NotSupportedException();
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public IReverseRowEnumerator GetReverseEnumerator(RowModel start, bool skipInvisibleRows)
        {
            throw new NotSupportedException();
        }

        public IReverseRowEnumerator GetReverseEnumerator(bool skipInvisibleRows)
        {
            throw new NotSupportedException();
        }
    }
}
