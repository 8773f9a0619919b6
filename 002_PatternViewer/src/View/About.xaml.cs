using System.Windows;
using PatternViewer.Model;

namespace PatternViewer.View
{
    /// <summary>
    /// Shows the program's name and version.
    /// </summary>
    public partial class About : Window
    {
        public About()
        {
            InitializeComponent();
            tbVersion.Text = "Version " + Config.Version;
        }
    }
}
