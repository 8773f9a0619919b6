/*
 * Extends the row set with columns, totals of all, hidden and selected rows, selection, showing
 * and hiding rows, adding child rows and walking detail rows, and raises property-change
 * notifications.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace PatternViewer.Model
{
    public delegate void SelectionChanged();
   
    public interface IRowCollection : IRowSet, INotifyPropertyChanged
    {    
        ColumnSet Columns {
            get; 
            set;
        }

        int TotalRowCount {
            get;              
        }
        int HiddenRowCount {
            get;
        }
        int SelectedRowCount {
            get;
        }

        bool ContainsChild(RowModel row);

        bool Quiet {
            set;
        }
        
        ICollection<RowModel> SelectedItems {
            get;
        }
        void AddItem(RowModel parent, RowModel item);
        
        /// <summary>
        /// The second overload starts from a given row; both can leave out rows that are not
        /// visible.
        /// </summary>
        IEnumerable<RowModel> IterateDetails(bool skipInvisibleRows);

        IEnumerable<RowModel> IterateDetails(RowModel start, bool skipInvisibleRows);        
            
        void ClearSelection();

        void Refresh();

        void Show(RowModel row);

        void Hide(RowModel row);

        void Select(RowModel row);

        void Unselect(RowModel row);
                
    }
}
