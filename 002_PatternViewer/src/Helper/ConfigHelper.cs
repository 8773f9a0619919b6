/*
 * Reads and writes the viewer's settings as XML files in a PatternViewer/1.0 folder under the
 * user's application data directory, through the shared Default instance. Each Read method turns a
 * null result from ObjectHelper into an empty collection or a new object, then repairs it. Search
 * and recent-file finds get their parent links set, preferences get their skin object, and
 * variable and column sets get built-in entries added and saved at once. ReadVariables and
 * ReadColumns store their result in the static AllVariableSets and AllColumnSets, which the
 * matching Save methods write out.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using PatternViewer.Model;

namespace PatternViewer.Helper {
    class ConfigHelper {
        /// <summary>
        /// Created when the class is first used, so the folder exists and is logged before any file
        /// path is built.
        /// </summary>
        public static ConfigHelper Default = new ConfigHelper();

        private string dataDir;

        public string DataDir {
            get { return dataDir; }
        }

        private log4net.ILog Log = log4net.LogManager.GetLogger(typeof(ConfigHelper));
        private string SEARCH_FILE = "Searches.xml";
        private string FILEINFO_FILE = "Files.xml";
        private string VARIABLES_FILE = "Variables.xml";
        private string COLUMNS_FILE = "Columns.xml";
        private string QUICK_FINDS_FILE = "QuickFinds.xml";
        private string PREFERENCES_FILE = "Preferences.xml";

        private ConfigHelper() {
            // Path.Combine with the forward-slash subpath gives e.g. <AppData>\PatternViewer/1.0,
            // and CreateDirectory also makes a missing PatternViewer parent.
            dataDir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            dataDir = Path.Combine(dataDir, "PatternViewer/1.0");
            if (!Directory.Exists(dataDir)) {
                Directory.CreateDirectory(dataDir);
            }
            Log.Info("Configuration dir=" + dataDir);
        }

        private string PreferencesFile {
            get {
                return System.IO.Path.Combine(dataDir, PREFERENCES_FILE);
            }
        }

        private string SearchFile {
            get {
                return System.IO.Path.Combine(dataDir, SEARCH_FILE);
            }
        }

        private string FilesFile {
            get {
                return System.IO.Path.Combine(dataDir, FILEINFO_FILE);
            }
        }

        private string VariablesFile {
            get {
                return System.IO.Path.Combine(dataDir, VARIABLES_FILE);
            }
        }

        private string ColumnsFile {
            get {
                return System.IO.Path.Combine(dataDir, COLUMNS_FILE);
            }
        }

        private string QuickFindsFile {
            get {
                return System.IO.Path.Combine(dataDir, QUICK_FINDS_FILE);
            }
        }

        /// <summary>
        /// Parent links on each entry's Finds are set again before return, as in ReadSearches. A
        /// null read gives an empty list.
        /// </summary>
        public ObservableCollection<PatternViewProperties> ReadMRUFiles() {
            ObservableCollection<PatternViewProperties> mru = ObjectHelper.ReadMRUFiles(FilesFile);
            if (mru == null) {
                mru = new ObservableCollection<PatternViewProperties>();
            }

            foreach (PatternViewProperties p in mru) {
                SetParent(p.Finds);
            }
            return mru;
        }

        public void SaveMRUFiles(ObservableCollection<PatternViewProperties> obj) {
            ObjectHelper.SaveMRUFiles(FilesFile, obj);
        }

        public void ReadVariables() {
            ObservableCollection<VariableSet> v = ObjectHelper.ReadVariables(VariablesFile);
            if (v == null) {
                v = new ObservableCollection<VariableSet>();
            }
            // Published before the inserts below, so the later SaveVariables writes the same
            // collection those inserts change.
            VariableSet.AllVariableSets = v;

            //Add predefined variables
            bool save = false;
            // The read-only "None" set is inserted at index 0 when no set has the default id, so
            // it leads the list.
            if (VariableSet.GetVariableSet(VariableSet.DefaultId) == null) {
                VariableSet p = new VariableSet();
                p.Name = "None";
                p.Id = VariableSet.DefaultId;
                p.ReadOnly = true;
                v.Insert(0, p);
                save = true;
            }

            // A read-only "Numbers" set is added when id "numbers" is absent. It holds one
            // selected, case-insensitive \d regular expression variable, and index 1 puts it right
            // after the first entry.
            if (VariableSet.GetVariableSet("numbers") == null) {
                VariableSet p = new VariableSet();
                p.Name = "Numbers";
                p.Id = "numbers";
                p.ReadOnly = true;

                Variable n = new Variable();
                n.Name = "Digits";
                n.Selected = true;
                n.Exp = new Exp();
                n.Exp.MatchCase = false;
                n.Exp.Type = Exp.ExpType.RegularExpression;
                n.Exp.Text = @"\d";

                p.Variables.Add(n);

                v.Insert(1, p);
                save = true;
            }

            // The file is rewritten only when a built-in set was added, so a file that already has
            // both is left untouched.
            if (save) {
                SaveVariables();
            }
        }

        public void SaveVariables() {
            ObjectHelper.Save(VariablesFile, VariableSet.AllVariableSets);
        }

        public Preferences ReadPreferences() {
            Preferences s = ObjectHelper.ReadPreferences(PreferencesFile);
            if (s == null) {
                s = new Preferences();
            }
            // Skin is set by matching SkinName against Preferences.Skins. With no match, Skin
            // keeps what the read or new object holds; with duplicate names, the last match wins.
            foreach (PatternViewerSkin skin in Preferences.Skins) {
                if (s.SkinName == skin.Name) {
                    s.Skin = skin;
                }
            }
            return s;
        }

        public void SavePreferences(Preferences obj) {
            ObjectHelper.Save(PreferencesFile, obj);
        }

        public void ReadColumns() {
            ObservableCollection<ColumnSet> c = ObjectHelper.ReadColumns(ColumnsFile);
            if (c == null) {
                c = new ObservableCollection<ColumnSet>();
            }
            ColumnSet.AllColumnSets = c;

            // When no default set exists, a read-only "Default" set is appended and saved at once,
            // with the default column at cell 0 and the Notes column at cell 1.
            ColumnSet defaultSet = ColumnSet.DefaultColumnSet;
            if (defaultSet == null) {
                ColumnSet set = new ColumnSet();
                set.Name = "Default";
                set.Id = ColumnSet.DefaultId;
                set.ReadOnly = true;
                // CellIndex is set on the object returned by ObjectHelper.Clone, not on the
                // ColumnInfo.DefaultColumn or ColumnInfo.Notes templates.
                ColumnInfo column = ObjectHelper.Clone(ColumnInfo.DefaultColumn);
                column.CellIndex = 0;
                set.Columns.Add(column);

                column = ObjectHelper.Clone(ColumnInfo.Notes);
                column.CellIndex = 1;
                set.Columns.Add(column);
                c.Add(set);
                SaveColumns();
            }
        }

        public void SaveColumns() {
            ObjectHelper.Save(ColumnsFile, ColumnSet.AllColumnSets);
        }

        public ObservableCollection<string> ReadQuickFinds() {
            ObservableCollection<string> finds = ObjectHelper.ReadQuickFinds(QuickFindsFile);
            if (finds == null) {
                finds = new ObservableCollection<string>();
            }
            return finds;
        }

        public void SaveQuickFinds(ObservableCollection<string> obj) {
            ObjectHelper.Save(QuickFindsFile, obj);
        }

        /// <summary>
        /// Links each Find inside a FindSet back to that set through Parent. Only the top level of
        /// the collection is walked, and entries that aren't FindSets are left unchanged.
        /// </summary>
        private static void SetParent(ObservableCollection<FindBase> col) {
            foreach (FindBase f in col) {
                if (f is FindSet) {
                    foreach (Find ff in f.Finds) {
                        ff.Parent = (FindSet)f;
                    }
                }
            }
        }

        /// <summary>
        /// A null read gives an empty collection, and parent links are restored before the searches
        /// are returned.
        /// </summary>
        public ObservableCollection<FindBase> ReadSearches() {
            ObservableCollection<FindBase> searches = ObjectHelper.ReadSearches(SearchFile);
            if (searches == null) {
                searches = new ObservableCollection<FindBase>();
            }

            SetParent(searches);
            return searches;
        }

        public void SaveSearches(ObservableCollection<FindBase> obj) {
            ObjectHelper.SaveSearches(SearchFile, obj);
        }
    }
}
