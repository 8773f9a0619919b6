using System.Windows;
using System.Windows.Resources;
using log4net;
using log4net.Appender;

/// <summary>
/// Interaction logic for App.xaml
/// </summary>
public partial class App : Application
{
}
