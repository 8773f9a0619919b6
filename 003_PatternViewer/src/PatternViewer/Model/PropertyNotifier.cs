using System.ComponentModel;

namespace PatternViewer.Model
{
    /// <summary>
    /// Base of the settings objects (expressions, variables, finds, preferences): raises
    /// PropertyChanged for a named property.
    /// </summary>
    public class PropertyNotifier : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
