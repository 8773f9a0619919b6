using System.Windows;
using System.Windows.Resources;
using log4net;

/// <summary>
/// Interaction logic for App.xaml
/// </summary>
public partial class App : Application
{
}
