/*
 * Minimal backward cursor over rows: advance with MoveNext, then read Current.
 */
namespace PatternViewer.Model
{
    public interface IReverseRowEnumerator
    {        
        bool MoveNext();

        RowModel Current {
            get;
        }
    }
}
