/*
 * Shows a license-entry dialog whose title carries the configured version, enables OK only once
 * the license box holds text, and closes with a true result when OK is pressed. A hyperlink in the
 * dialog hands its target address to Util.StartProcess.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using PatternViewer.Model;
using PatternViewer.Helper;
namespace PatternViewer.View
{
    /// <summary>
    /// Interaction logic for LicenseWindow.xaml
    /// </summary>
    public partial class LicenseWindow : Window
    {

        public LicenseWindow()
        {
            InitializeComponent();
            tbTitle.Text = "Pattern Viewer " + Config.Version.ToString();
        }
        private void licenceChanged(object sender, TextChangedEventArgs e)
        {
            // Only an empty box disables OK, so text made of spaces still enables it.
            btOK.IsEnabled = !string.IsNullOrEmpty(tbLicense.Text);
        }
        private void btOK_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a window shown with ShowDialog closes it and makes
            // ShowDialog return true.
            DialogResult = true;
        }

        private void WebsiteClick(object sender, RoutedEventArgs e)
        {
            Hyperlink link = (Hyperlink)sender;
            Util.StartProcess(link.NavigateUri.ToString());
        }
    }
}
