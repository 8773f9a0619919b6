/*
 * Walks rows backward through their Previous links from a starting row, counting each step in
 * progress and optionally stepping over rows that are not visible.
 */
namespace PatternViewer.Model
{
    public class ReverseRowEnumerator : IReverseRowEnumerator
    {
        public ReverseRowEnumerator(IRowSet set, RowModel start, bool skip) {
            _set = set;
            _start = start;
            skipInvisibleRows = skip;
        }
        public RowModel Current {
            get {
                return _current;
            }
        }

        public bool MoveNext() {
            // The first call yields the start row; after the walk passes the first row, Current is
            // null and another call starts over at the start row.
            _current = _current == null ? _start : _current.Previous;
    
            progress++;
            if (skipInvisibleRows) {
                while(_current != null && !_current.Visible) {
                    _current = _current.Previous;
                    progress++;
                }
            }           
            return _current != null;
        }

        private RowModel _start;
        private IRowSet _set;
        private RowModel _current;

        protected int progress;
        protected bool skipInvisibleRows;    
    }
}
