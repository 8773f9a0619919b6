/*
 * Exposes a view's current row and how many rows it shows.
 */
namespace PatternViewer.Model
{
  public interface IPatternView
    {       
        RowModel GlobalCurrentItem {
            get;
        }

        int VisibleRowCount {
            get;
        }
    }
}
