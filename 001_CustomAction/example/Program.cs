using System;
using System.Collections;
using System.Configuration.Install;

namespace CustomAction.Example
{
    /// <summary>
    /// Does the installer host's part: gives the custom action /targ=DIR, then installs and uninstalls it.
    /// Usage: InstallExample.exe [DIR] (default: the current folder).
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            string dir = args.Length > 0 ? args[0] : Environment.CurrentDirectory;
            Installer1 installer = new Installer1();
            installer.Context = new InstallContext(null, new string[] { "/targ=" + dir });
            IDictionary state = new Hashtable();
            installer.Install(state);
            Console.WriteLine("Installed into " + dir);
            installer.Uninstall(state);
            Console.WriteLine("Uninstalled from " + dir);
        }
    }
}
