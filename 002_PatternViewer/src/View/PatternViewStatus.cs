using System.Collections.Generic;
using System.Windows;
using PatternViewer.Helper;
using PatternViewer.Model;

namespace PatternViewer.View
{
    /// <summary>
    /// The status of one view: its current row, the row hovered on a marker bar, and a short
    /// message that lasts until another row becomes current.
    /// </summary>
    public class PatternViewStatus : PropertyNotifier
    {
        PatternViewBase view;
        RowModel currentRow;
        string tempStatus;

        public PatternViewStatus(PatternViewBase view)
        {
            this.view = view;
        }

        public RowModel CurrentRow
        {
            get { return currentRow; }
            set
            {
                // A row that leaves the view makes the current row null; that keeps the message.
                if (value != null && value != currentRow)
                {
                    TempStatus = null;
                }
                currentRow = value;
                NotifyPropertyChanged("CurrentRow");
            }
        }

        /// <summary>
        /// Handed to the window that shows the view; null ends the highlight.
        /// </summary>
        public RowModel HighlightRow
        {
            set
            {
                IStatusConsumer consumer = Window.GetWindow(view) as IStatusConsumer;
                if (consumer != null)
                {
                    consumer.DisplayHighlightStatus(this, value);
                }
            }
        }

        public string TempStatus
        {
            get { return tempStatus; }
            set
            {
                tempStatus = value;
                NotifyPropertyChanged("TempStatus");
            }
        }

        /// <summary>
        /// The row's text split into the runs the view's finds match. No row gives no runs.
        /// </summary>
        public IList<MatchText> GetMatches(RowModel row)
        {
            return new FindHelper().Matches(view.DataSource, view.Properties.Finds, row);
        }
    }
}
