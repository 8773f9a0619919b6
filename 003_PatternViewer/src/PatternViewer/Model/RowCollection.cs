/*
 * A tree of rows whose top level is this RowSet, and each row can hold child rows in its SubItems.
 * Row totals, hidden-row totals and the selection are kept here and reported to bound views
 * through PropertyChanged. The Quiet setter stops these notifications during bulk changes. When it
 * is turned off, the collection raises one Reset and recounts through Refresh. Adding, showing or
 * hiding rows does not update the cached counts, so Refresh, or leaving Quiet mode, is what brings
 * them up to date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Specialized;
using System.ComponentModel;

namespace PatternViewer.Model
{
    public class RowCollection : RowSet, IRowCollection
    {
        readonly HashSet<RowModel> selectedItems = new HashSet<RowModel>();

        public event PropertyChangedEventHandler PropertyChanged;

        int totalCount;
        int hiddenRows;
        private ColumnSet cols;

        public ColumnSet Columns { get { return cols; } set { cols = value; } }

        /// <summary>
        /// Cached total of all rows at every level; only Refresh sets it, and it notifies only when
        /// the number actually changes.
        /// </summary>
        public int TotalRowCount
        {
            get { return totalCount; }
            private set
            {
                if (totalCount == value)
                    return;

                totalCount = value;
                NotifyPropertyChanged("TotalRowCount");
            }
        }

        public int SelectedRowCount { get { return selectedItems.Count; } }

        public int HiddenRowCount
        {
            get
            {
                return hiddenRows;
            }
            private set
            {
                if (hiddenRows == value)
                    return;

                hiddenRows = value;
                NotifyPropertyChanged("HiddenRowCount");
            }
        }

        /// <summary>
        /// Looks only at the level where the row belongs: the parent's children for a nested row,
        /// or this top-level set for a root row.
        /// </summary>
        public bool ContainsChild(RowModel row)
        {
            if (row.Parent != null)
                return row.Parent.SubItems.Contains(row);

            return Contains(row);
        }

        /// <summary>
        /// Turning Quiet off, and only then, sends a collection Reset and recounts, so listeners
        /// catch up on everything changed while quiet. Setting the same value again does nothing.
        /// </summary>
        public bool Quiet
        {
            set
            {
                if (PropChange.Quiet == value)
                    return;

                PropChange.Quiet = value;
                if (!value)
                {
                    FireCollectionChanged(NotifyCollectionChangedAction.Reset);
                    Refresh();
                }
            }
        }

        public ICollection<RowModel> SelectedItems
        {
            get { return selectedItems; }
        }

        /// <summary>
        /// The parent link is set before the row is added, so the new row is already attached when
        /// it joins a set.
        /// </summary>
        public void AddItem(RowModel parent, RowModel item)
        {
            item.Parent = parent;
            if (parent == null)
                InternalAdd(item);
            else
            {
                // Childless rows share the single EmptyRowSet instance, so a new RowSet is created
                // and attached here; adding to the shared one would give the item to every
                // childless row.
                if (parent.SubItems == RowModel.EmptyRowSet)
                {
                    RowSet newSet = new RowSet();
                    newSet.InternalAdd(item);
                    parent.SetSubItems(newSet, false);
                }
                else
                    ((RowSet)parent.SubItems).InternalAdd(item);
            }
        }

        /// <summary>
        /// Walks all rows, hidden ones included, to recount totals. SelectedRowCount is announced
        /// every time because Select and Unselect raise no notification of their own.
        /// </summary>
        public void Refresh()
        {
            int rowCount = 0;
            int hiddenCount = 0;
            foreach (RowModel current in IterateDetails(false))
            {
                rowCount++;
                if (!current.Visible)
                {
                    hiddenCount++;
                }
            }
            TotalRowCount = rowCount;
            HiddenRowCount = hiddenCount;
            NotifyPropertyChanged("SelectedRowCount");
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

        public void ClearSelection()
        {
            foreach (RowModel item in selectedItems)
                item.Selected = false;
            selectedItems.Clear();
        }
        /// <summary>
        /// Drops the notification while Quiet is on or when nothing is subscribed.
        /// </summary>
        private void NotifyPropertyChanged(string info)
        {
            if (!PropChange.Quiet && PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
