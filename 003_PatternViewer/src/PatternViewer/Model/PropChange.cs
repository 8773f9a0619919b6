using System.ComponentModel;

namespace PatternViewer.Model
{
    /// <summary>
    /// Base of RowModel. Quiet is process-wide: while it is set during bulk work, no row raises
    /// PropertyChanged and no row set raises CollectionChanged.
    /// </summary>
    public class PropChange : INotifyPropertyChanged
    {
        public static bool Quiet { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (!Quiet && handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
