/*
 * Logs an error message with its exception through log4net, then shows a modal error box over the
 * main window with the message, the exception text and the data directory path.
 */
using System;
using System.Windows;
using PatternViewer.View;

namespace PatternViewer.Helper
{
    public class ExceptionHandler
    {
        private static log4net.ILog Log = log4net.LogManager.GetLogger(typeof(ExceptionHandler));
        public static void Handle(string message, Exception e)
        {
            Log.Error(message, e);
            MessageBox.Show(MainWindow.Default, message + "\r\n" + e.Message + "\r\nPlease report error by sending an email to support@product.example. Please attach contents of log file to the email.\r\nLog file is located at " + ConfigHelper.Default.DataDir, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
