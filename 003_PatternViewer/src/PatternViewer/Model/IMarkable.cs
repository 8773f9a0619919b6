/*
 * Describes something a marker bar draws, with its background, tooltip text, bar and view.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace PatternViewer.Model
{
    /// <summary>
    /// Inside this namespace the name Action refers to this parameterless delegate rather than
    /// System.Action.
    /// </summary>
    public delegate void Action();

    public interface IMarkable
    {
        IMarkerBar MarkerBar {
            get; set;
        }
        string Background {
            get;
        }
        string ToolTipTitle {
            get;
        }
        string ToolTipDescription {
            get;
        }                

        int Draw(Dictionary<int, RowModel> markerPos, DrawingContext dc, int startX, int endX);

        IPatternView View {
            get; set;
        }
    }
}
