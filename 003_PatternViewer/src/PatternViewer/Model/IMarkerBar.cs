/*
 * Contract for a marker bar that draws markers and a selection, follows scrolling, and reports
 * marker clicks by index and marker hovering by row.
 */
namespace PatternViewer.Model
{
    public delegate void OnMarkerClicked(int index);

    public delegate void OnMarkerHover(RowModel marker, bool onMarker);

    public interface IMarkerBar
    {      
        IMarkable Markable {
            get;
        }       

        void Draw();

        void DrawSelection();

        event OnMarkerClicked MarkerClicked;
        
        event OnMarkerHover MarkerHover;               
       
        void OnScroll(double top);

        int GetMarkerPos(int index);
    }
}
