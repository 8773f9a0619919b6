/*
 * An ordered row collection with a head and a tail, access by index, insertion after a given row,
 * and forward or reverse enumerators that start at either end or at any row and can skip invisible
 * rows.
 */
using System.Collections.Generic;
using System.Collections.Specialized;

namespace PatternViewer.Model
{
    public interface IRowSet : ICollection<RowModel>, INotifyCollectionChanged
    {
        RowModel Head {
            get;
        }

        RowModel Tail {
            get;
        }

        int Count {
            get;
        }                                 

        RowModel GetItemAt(int index);

        void Clear(bool quiet);

        int IndexOf(RowModel row);

        void InsertAfter(RowModel previousItem, RowModel row);

        IRowEnumerator GetEnumerator(RowModel start, bool skipInvisibleRows);

        IRowEnumerator GetEnumerator(bool skipInvisibleRows);

        IReverseRowEnumerator GetReverseEnumerator(RowModel start, bool skipInvisibleRows);

        IReverseRowEnumerator GetReverseEnumerator(bool skipInvisibleRows);        
    }
}
