/*
 * Forward row enumeration follows each row's Next link from a start row, optionally steps over
 * invisible rows, and counts every step toward a progress percentage. Remove deletes the current
 * row from the set and moves the cursor back, so the following MoveNext continues with the row
 * after it; Current is blocked until then. RowEnumerator can also open a child enumerator over the
 * current row's sub-items.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PatternViewer.Model
{
    internal abstract class BaseRowEnumerator : IRowEnumerator
    {
        public abstract IRowEnumerator GetEnumerator();

        protected BaseRowEnumerator(IRowSet set, RowModel start, bool skip) {
            _set = set;
            _start= start;
            // The count is taken once here, so Progress is measured against the size at
            // construction even if rows are removed later.
            totalCount = set.Count;
            skipInvisibleRows = skip;
        }
        public RowModel Current {
            get {
                if(itemRemoved) {
                    throw new Exception("Item was remove from collection. Call MoveNext() before accessing current item");
                }
                return _current;
            }
        }

        /// <summary>
        /// After Dispose, MoveNext returns false because the start row is gone.
        /// </summary>
        public void Dispose() {
            _start = null;
            _current = null;
            _set = null;
        }

        /// <summary>
        /// The untyped Current returns the cursor without the check for a removed item.
        /// </summary>
        object System.Collections.IEnumerator.Current {
            get {
                return _current;
            }
        }

        public void Reset() {
            // As on a fresh enumerator, Current is null, so the next MoveNext yields the head.
            _current = null;
            progress = 0;
        }
        public bool MoveNext() {
            // Any MoveNext clears the removal block set by Remove.
            itemRemoved = false;
            _current = _current == null ? _start : _current.Next;
            progress ++;
            if (skipInvisibleRows) {
                while(_current != null && !_current.Visible) {
                    _current = _current.Next;
                    // Hidden rows still count toward progress, so the percentage follows rows
                    // passed, not rows returned.
                    progress++;
                }
            }           
            return _current != null;
        }

        public int Progress {
            get {
                // Multiplies before dividing to keep precision; with 50 of 200 rows passed this
                // gives 25. An empty set gives 0, as the empty enumerator does.
                if (totalCount == 0) return 0;
                return (int)(((double)(progress * 100))/(double)totalCount);
            }
        }
    
        public void Remove() {
            if (_current == null) {
                throw new Exception("Current is not set");
            }
            // The previous row is taken before removal so the cursor has a place to return to.
            RowModel prevItem = _current.Previous;

            if (!_set.Remove(_current)) {
                throw new Exception("Unable to remove current item:" + _current);
            }

            // Removing the start row moves the start to the row that followed it, with a null
            // cursor, so MoveNext returns that row first.
            if (_current == _start) {
                _start = prevItem == null ? _set.Head : prevItem.Next;
                _current = null;
            } else {
                // With the cursor on the previous row, the next MoveNext reads its Next link and
                // lands on the row that followed the removed one.
                _current = prevItem;
            }
            itemRemoved = true;
        }

        RowModel _start;
        IRowSet _set;
        protected RowModel _current;

        int totalCount;
        protected int progress;
        protected bool skipInvisibleRows;

        bool itemRemoved;
    }

    internal class RowEnumerator : BaseRowEnumerator 
{
        private class ChildRowEnumerator : BaseRowEnumerator
        {
            public ChildRowEnumerator(IRowSet set, RowModel start, bool skipInvisibleRows)
                : base(set, start, skipInvisibleRows){
            }

            public override IRowEnumerator GetEnumerator() {
                throw new NotImplementedException();
            }
        }

        public RowEnumerator(IRowSet set, RowModel start, bool skip)
        : base(set, start, skip){
        }
            
        public override IRowEnumerator GetEnumerator() {
            if (_current == null) {
                throw new Exception("Current is null");
            }                
            
            // The child walk starts at the head of the current row's sub-items and keeps this
            // enumerator's setting for invisible rows.
            return new ChildRowEnumerator(_current.SubItems, _current.SubItems.Head, skipInvisibleRows);
        }
    }
}
