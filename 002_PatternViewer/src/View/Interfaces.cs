using PatternViewer.Model;
using log4net;
using Odyssey;

namespace PatternViewer.View
{
    public delegate void VerticalScrollChanged (object sender,
                                                int verticalOffset);

    /// <summary>
    /// This tells SetCurrentSelection how to treat the existing selection when it moves to a row.
    /// </summary>
    public enum CurrentSelectionOptions
    {
        Clear, // Clear the current selection
        None, // Don't Change the current selection
        Select, // Select the specified row
        /// <summary>
        /// The selection is cleared only when the current row differs from the row passed to
        /// SetCurrentSelection.
        /// </summary>
        ClearIfNotSelected // Clear the current if selection if it is not == param passed to SetCurrentSelection
    }

    internal interface IStatusConsumer
    {
        void DisplayHighlightStatus(PatternViewStatus sender,
                                    RowModel row);
    }
}
