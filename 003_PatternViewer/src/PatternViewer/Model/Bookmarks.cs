/*
 * Keeps a file's bookmarked rows in a set and draws them on the bookmark bar through
 * FindBase.DrawMarkers, which skips hidden rows and records each drawn row by its bar position.
 */
using System.Collections.Generic;
using System.Windows.Media;

namespace PatternViewer.Model
{
    /// <summary>
    /// The bookmarked rows of a file, shown on the view's bookmark marker bar.
    /// </summary>
    public class Bookmarks : IMarkable
    {
        /// <summary>
        /// A HashSet, so bookmarking the same row twice keeps one entry.
        /// </summary>
        readonly ICollection<RowModel> matches = new HashSet<RowModel>();

        public ICollection<RowModel> Matches
        {
            get { return matches; }
        }

        public IMarkerBar MarkerBar { get; set; }

        public IPatternView View { get; set; }

        public string Background
        {
            get { return "#FFFFFFE0"; }
        }

        public string ToolTipTitle
        {
            get { return "Bookmarks"; }
        }

        public string ToolTipDescription
        {
            get { return null; }
        }

        public int Draw(Dictionary<int, RowModel> markerPos, DrawingContext dc, int startX, int endX)
        {
            // Returns how many visible rows were marked.
            return FindBase.DrawMarkers(matches, "#FF0000C0", MarkerBar, markerPos, dc, startX, endX);
        }
    }
}
