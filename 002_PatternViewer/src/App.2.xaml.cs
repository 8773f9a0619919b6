using System.Windows;
using PatternViewer.View.Settings;
using log4net;
using log4net.Appender;

namespace PatternViewer
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
    }
}
