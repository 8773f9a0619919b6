using System.ComponentModel;

namespace PatternViewer.Model
{
    /// <summary>
    /// Base of the objects the views bind to (expressions, variables, finds, preferences, a
    /// view's status): raises PropertyChanged for a named property.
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
