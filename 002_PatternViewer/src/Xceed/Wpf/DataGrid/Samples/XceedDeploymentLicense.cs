/*
 * Sets the Xceed DataGrid license key through a single static call.
 */
using System.Windows;
using System.Windows.Controls;

namespace Xceed.Wpf.DataGrid.Samples
{
    public static class XceedDeploymentLicense
    {
        public static void SetLicense()
        {
            Licenser.LicenseKey = "<XCEED_LICENSE_KEY>";
        }
    }
}
