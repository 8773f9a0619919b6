/*
 * Static helpers for null checks, look-up by id, unique naming through reflection, checking a
 * Find's column, key state, process launch and licensing. CheckLicense reads a key kept in the
 * current user's registry and shows LicenseWindow until IsValid accepts a key, then stores it and
 * returns the parsed Lic. IsValid applies a rule per license type, and for trial keys it calls
 * GetDays, which counts days from the last-write time of an install file. Several helpers show
 * message boxes, and the licensing path can end the process through Environment.Exit.
 */
using System;
using System.Windows;
using log4net;
using PatternViewer.Model;
using System.Reflection;
using System.IO;
using PatternViewer.View;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Microsoft.Win32;

namespace PatternViewer.Helper
{
    public class Util
    {
        static ILog Log = LogManager.GetLogger(typeof(Util));
        static readonly DateTime RD = new DateTime(2010, 7, 15);

        /// <summary>
        /// Throws a plain Exception whose message joins context, name and " is null", e.g. "Find
        /// Column Set by Id:Column Set is null".
        /// </summary>
        public static void NotNull(object obj, string name, string context)
        {
            if (obj == null)
            {
                throw new Exception(context + ":" + name + " is null");
            }
        }

        /// <summary>
        /// Returns the first set whose Id equals id; a null id or no match gives null, and a null
        /// collection throws through NotNull.
        /// </summary>
        public static ColumnSet FindColumnSetById(ObservableCollection<ColumnSet> colSet, string id)
        {
            NotNull(colSet, "Column Set", "Find Column Set by Id");
            if (id == null) return null;
            foreach (ColumnSet cs in colSet)
            {
                if (cs.Id == id)
                {
                    return cs;
                }
            }
            return null;
        }

        /// <summary>
        /// Tries prefix-1, prefix-2 and so on until no item's property holds that name. Example:
        /// items named "Find-1" and "Find-2" give "Find-3".
        /// </summary>
        public static string GetUniqueName<T>(ObservableCollection<T> col, string prefix, string PropertyName)
        {
            int counter = 0;
            bool found = false;
            string uniqueName = null;
            do
            {
                found = false;
                uniqueName = prefix + "-" + (++counter);
                foreach (T t in col)
                {
                    PropertyInfo current = t.GetType().GetProperty(PropertyName);
                    // Reads the property named by PropertyName through reflection and casts it to
                    // string, so each item needs that property as a string.
                    string val = (string)current.GetValue(t, BindingFlags.Public, null, null, null);
                    if (val == uniqueName)
                    {
                        found = true;
                        break;
                    }
                }
            } while (found);
            return uniqueName;
        }

        /// <summary>
        /// When a single-column Find's column is not in col, shows a message, clears ColumnId,
        /// deselects the Find and, if adjust is set, switches it to all columns; returns false.
        /// All-column Finds always pass.
        /// </summary>
        public static bool CheckFindColumn(Find f, ColumnSet col, bool adjust)
        {
            if (!f.SearchInAllColumns && f.GetColumn(col) == null)
            {
                MessageBox.Show("Column used in Find:" + f.Name + " not found", "Apply Column Changes", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                f.ColumnId = null;
                if (adjust)
                {
                    f.SearchInAllColumns = true;
                }
                f.Selected = false;
                return false;
            }
            return true;
        }


        public static bool IsKeyDown(System.Windows.Input.Key key)
        {
            KeyStates state = Keyboard.GetKeyStates(key);
            // Tests only the Down flag, so a key that is toggled but up counts as not down.
            return ((state & KeyStates.Down) > 0);
        }

        public static void StartProcess(string path)
        {
            try
            {
                // A launch failure is shown in a message box and not rethrown.
                System.Diagnostics.Process.Start(path);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to launch: " + path + "\r\n" + ex.Message);
            }

        }

        /// <summary>
        /// With force, a valid stored key is used without asking; otherwise the dialog is always
        /// shown first. Either way the accepted key is written back and parsed with Lic.Dec.
        /// </summary>
        public static Lic CheckLicense(bool force)
        {
            try
            {
                string regPath = @"Software\PatternViewer\License";
                RegistryKey k = Registry.CurrentUser.OpenSubKey(regPath, true);
                // A missing registry key is created with an empty Value1, so the read below finds
                // a value.
                if (k == null)
                {
                    k = Registry.CurrentUser.CreateSubKey(regPath);
                    k.SetValue("Value1", "");
                }
                string value = (string)k.GetValue("Value1");
                if (force)
                {
                    int retry = 0;
                    while (true)
                    {
                        // An empty stored value goes straight to the dialog without being
                        // validated.
                        if (value != "" && IsValid(value))
                        {
                            k.SetValue("Value1", value);
                            return (Lic.Dec(value));
                        }
                        LicenseWindow window = new LicenseWindow();
                        window.tbLicense.Text = value;
                        bool b = window.ShowDialog().Value;
                        // Cancelling, or accepting the dialog a third time, shows a message and
                        // ends the process.
                        if (!b || ++retry > 2)
                        {
                            MessageBox.Show("Program cannot continue without license key", "Pattern Viewer", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            Environment.Exit(0);
                        }
                        value = window.tbLicense.Text;
                    }
                }
                else
                {
                    // The dialog repeats until IsValid accepts the entry; cancelling returns null
                    // and leaves the registry unchanged.
                    while (true)
                    {
                        LicenseWindow window = new LicenseWindow();
                        window.tbLicense.Text = value;
                        bool b = window.ShowDialog().Value;
                        if (!b)
                        {
                            return null;
                        }
                        value = window.tbLicense.Text;
                        if (IsValid(value)) break;
                    }
                    k.SetValue("Value1", value);
                    return (Lic.Dec(value));
                }
            }
            catch (Exception e)
            {
                // Any exception during license handling ends the process after a message.
                MessageBox.Show("Unable to process license. Pl. report the error to the support\r\n" + e.Message, "License Error", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                Environment.Exit(0);
            }
            return null;
        }

        /// <summary>
        /// Rejects a key, showing why, when Lic.Dec throws on it or when its type rule fails; key
        /// types without a rule here are accepted.
        /// </summary>
        static private bool IsValid(string value)
        {
            Lic l = null;
            try
            {
                l = Lic.Dec(value);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Invalid License Key\r\n" + ex.Message, "License Error", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }
            Version v2 = new Version(l.Version.Major, l.Version.Minor);
            Version v1 = new Version(Config.Version.Major, Config.Version.Minor);
            // Trial keys are rejected once GetDays returns zero or less.
            if (l.Type == (int)LicType.Trial && GetDays() <= 0)
            {
                MessageBox.Show("Trial license has expired.\r\nYou can request a valid license key by visiting the website www.vendor-site.example", "Pattern Viewer", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }
            else if (l.Type == (int)LicType.Complete) //For version, only compare Major and Minor version
            {
                // Example: a license version of 2.0 against a program version of 2.1 is rejected,
                // while 2.1 against 2.1.5 passes because only the first two parts were kept.
                if (v2 < v1)
                {
                    string s1 = "License Key is not valid for current version." +
                        "You may have an older Key.\r\n";
                    s1 += "Program Version is " + Config.Version.ToString();
                    s1 += "\r\nLicense is valid for Version:" + l.Version.ToString();
                    MessageBox.Show(s1, "Pattern Viewer", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return false;
                }
            }
            else if (l.Type == (int)LicType.FixedPeriod)
            {
                // Fixed-period keys whose Exp is earlier than this cutoff are rejected.
                if (l.Exp < new DateTime(2010, 7, 15))
                {
                    MessageBox.Show("Invalid License Key\r\nError 205", "Pattern Viewer", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return false;
                }
                else if (v2 < v1 && l.Exp < RD)
                {
                    string s1 = "License Key is not valid for current version.You may have older Key.\r\n";
                    s1 += "Program Version is " + Config.Version.ToString();
                    s1 += "\r\nLicense is valid for Version:" + l.Version.ToString();
                    s1 += "\r\nFree upgrades expires on:" + l.Exp.ToShortDateString();
                    MessageBox.Show(s1, "Pattern Viewer", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// Returns the trial days left: 45 minus the whole days since the install file was last
        /// written. Example: written 50 days ago gives -5.
        /// </summary>
        public static int GetDays()
        {
            //Check for the time the program was installed
            DateTime now = DateTime.Now;
            string path = System.Reflection.Assembly.GetExecutingAssembly().Location;
            string dir = Path.GetDirectoryName(path);
            string file = Path.Combine(dir, "SetupClasses.dll");
            // A missing file ends the process after a message instead of returning a value.
            if (!File.Exists(file))
            {
                MessageBox.Show("Installation is corrupted. Please uninstall, Remove all files from the Installation Folder and reinstall the program", "Pattern Viewer", MessageBoxButton.OK, MessageBoxImage.Hand);
                Environment.Exit(0);
            }
            DateTime ft = File.GetLastWriteTime(file);
            TimeSpan elapsed = now - ft;
            // The cast truncates, so 44.9 elapsed days count as 44 and the result is 1.
            int days = (int)elapsed.TotalDays;
            return 45 - days;
        }


        public Util()
        {
        }
    }
}
