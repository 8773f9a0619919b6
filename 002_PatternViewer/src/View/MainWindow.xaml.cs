/*
 * Main window of a WPF viewer that opens text files as PatternView tabs in up to two tab groups
 * and passes ribbon commands, find menus, bookmarks, quick find, diff and scroll lock to the view
 * of the active tab. The active view follows tab selection and keyboard focus through SelectedTab
 * into SelectedView, whose setter refreshes the column, diff and find controls. Most command
 * handlers then forward to that view, and most CanExecute handlers test it for null. Column and
 * variable sets, saved finds, quick-find history, preferences and the most-recently-used file list
 * are read through ConfigHelper in the constructor and written back after changes. A per-user
 * registry value hands the command-line file of a second instance to the first, which polls it on
 * a one-second DispatcherTimer that also drives tailing of open views, and a nesting Busy counter
 * shows the wait cursor around long operations.
 */
using System.Diagnostics;


namespace PatternViewer.View
{
    using System;
    using System.Collections.ObjectModel;
    using System.Windows.Input;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Documents;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Controls.Primitives;
    using PatternViewer.Model;
    using PatternViewer.Helper;
    using System.IO;
    using System.Collections;
    using Microsoft.Win32; 
    using System.Collections.Generic;
    using System.Linq;
    using log4net;
    using log4net.Config;
    using System.Windows.Threading;

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window,IStatusConsumer
    {

        #region static fields
        /// <summary>
        /// Backs the private SelectedView property; because the window is its own DataContext,
        /// bindings on the window see the active view change through this property.
        /// </summary>
        public static readonly DependencyProperty SelectedViewProperty =
         DependencyProperty.Register("SelectedView", typeof(PatternView), typeof(MainWindow));

        /// <summary>
        /// Only written by the SelectedView setter, which keeps it equal to SelectedView != null.
        /// </summary>
        public static readonly DependencyProperty HasSelectedViewProperty =
         DependencyProperty.Register("HasSelectedView", typeof(bool), typeof(MainWindow));

        /// <summary>
        /// Starts at 1 and moves one step per OnExpandStatus or OnCollapseStatus call, alongside a
        /// 15-pixel change of the status box height.
        /// </summary>
        public static readonly DependencyProperty StatusHeightProperty =
        DependencyProperty.Register("StatusHeight", typeof(int), typeof(MainWindow),new PropertyMetadata(1));
#endregion

        #region public properties
        public Preferences Preferences
        {
            get { return preferences; }
        }

        /// <summary>
        /// PatternViewBase_VerticalScrollChangedEvent copies scrolling from one selected view to
        /// the other only while this toggle is checked.
        /// </summary>
        private bool IsScrollLocked
        {
            get { return ScrollLockButton.IsChecked.Value; }
        }

        public Lic Lic
        {
            get { return lic; }
            internal set { lic = value; }
        }

        public PatternViewerSkin Skin
        {
            get { return skin; }
        }

        public int StatusHeight
        {
            get { return (int)GetValue(MainWindow.StatusHeightProperty); }
            set { SetValue(MainWindow.StatusHeightProperty, value); }
        }

        /// <summary>
        /// Zero-based gallery index; callers add 1 to get a bookmark number, because
        /// OnClearBookmark uses 0 to clear.
        /// </summary>
        public int SelectedBookmark
        {
            get { return gallery.SelectedIndex; }
        }

        public Odyssey.Controls.RibbonGallery BookmarkGallery
        {
            get { return gallery; }
        }

        /// <summary>
        /// Remembers the tab that lost the selection so the setter can turn off its focus marker.
        /// </summary>
        private CustomTab.CloseableTabItem oldSelectedTab;

        private CustomTab.CloseableTabItem _selectedTab;

        /// <summary>
        /// The tab the window treats as active, set from tab selection and keyboard focus in either
        /// tab group; setting it moves the ShowFocus marker and updates SelectedView.
        /// </summary>
        public CustomTab.CloseableTabItem SelectedTab 
        {
            get { return _selectedTab; }
            set 
            {
                // Assigning the current tab again does nothing, so the focus markers stay and
                // SelectedView is not reassigned, which would otherwise rebuild the column, diff
                // and find controls.
                if (value == _selectedTab) return;

                oldSelectedTab = _selectedTab;
                _selectedTab = value;

                if (_selectedTab != null)
                {
                    _selectedTab.ShowFocus = true;
                }
                if (oldSelectedTab != null)
                {
                    oldSelectedTab.ShowFocus = false;
                }

                // NewTab always puts a PatternView in a tab's Content, so the cast holds for tabs
                // made by this window; a null tab leaves no active view.
                SelectedView = _selectedTab == null ? null : (PatternView)_selectedTab.Content;
            }
        }




        /// <summary>
        /// Tells whether the mouse is over the menu item's drop-down part, found by the template
        /// name PART_DropDown and hit-tested at the mouse position relative to it.
        /// </summary>
        bool IsToggleButtonClick(Odyssey.Controls.RibbonMenuItem senderMenuItem, MouseEventArgs args)
        {
            ToggleButton menuButton = (ToggleButton)VisualHelper.FindChild(senderMenuItem, typeof(ToggleButton), "PART_DropDown");
            Point p = args.GetPosition(menuButton);
            var hitTestResult = VisualTreeHelper.HitTest(menuButton, p);
            return hitTestResult != null;
        }

        /// <summary>
        /// Returns the sub-item under the mouse, or null when the click is on the menu itself. The
        /// position is (0, 0) for a sub-item whose submenu is not shown.
        /// </summary>
        /// <param name="senderMenuItem"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        Odyssey.Controls.RibbonMenuItem GetClickedSubMenuItem(Odyssey.Controls.RibbonMenuItem senderMenuItem, MouseEventArgs args)
        {
            foreach (Odyssey.Controls.RibbonMenuItem mi in senderMenuItem.Items)
            {
                var p = args.GetPosition(mi);
                if ((p.X != 0 || p.Y != 0) && VisualTreeHelper.HitTest(mi, p) != null) return mi;
            }
            return null;
        }

        /// <summary>
        /// PreviewMouseDown handler on each top-level item of the find menu; it serves three kinds
        /// of click: the checkbox in a header, a sub-item of a find set, and the item itself.
        /// </summary>
        void OnFindClicked(object sender, RoutedEventArgs e)
        {
            Log.Debug("find click");
            var cb = e.Source as CheckBox;
            var senderMenuItem = sender as Odyssey.Controls.RibbonMenuItem;
            MouseEventArgs args = e as MouseEventArgs;

            // A click on the drop-down arrow is left alone so the submenu of a find set can open
            // without changing the selected find.
            if (IsToggleButtonClick(senderMenuItem, args)) return;

            // The checkbox binding is OneWay, so the click does not write Selected; it is flipped
            // here, the view re-applies its finds, the MRU list is saved, and the event is marked
            // handled so the mouse-down goes no further.
            if (cb != null)
            {
                FindBase find = (FindBase)cb.DataContext;
                find.Selected = !find.Selected;
                SelectedView.ApplyFindChanges(SelectedView.Properties.Finds);
                ConfigHelper.Default.SaveMRUFiles(MRUFiles);
                e.Handled = true;
                return;
            }

            // Sub-items have no handler of their own, so a click on one arrives here and is
            // matched by position; the chosen find becomes the selected one and the drop-down
            // closes.
            var subItem = GetClickedSubMenuItem(senderMenuItem, args);
            if (subItem != null)
            {
                SelectedView.Properties.SelectedFind = (FindBase)subItem.DataContext;
                btFinds.IsDropDownPressed = false;
                return;
            }

            // A click on the item itself selects the whole find or find set it stands for.
            SelectedView.Properties.SelectedFind = (FindBase)senderMenuItem.DataContext;
            btFinds.IsDropDownPressed = false;
        }

        /// <summary>
        /// Builds a horizontal header of a checkbox and the find's name; the binding has no Source,
        /// so it reads Selected from the DataContext inherited from the menu item that holds the
        /// header.
        /// </summary>
        object GetFindHeader(FindBase find)
        {
            StackPanel sp = new StackPanel();
            sp.Orientation = Orientation.Horizontal;
           
            CheckBox cb = new CheckBox();
            // to bind to default attribute
            Binding b = new Binding("Selected");
            b.Mode = BindingMode.OneWay;
            cb.SetBinding(ToggleButton.IsCheckedProperty, b);
            sp.Children.Add(cb);
            var text = new TextBlock();
            text.Text = find.Name;
            sp.Children.Add(text);
            return sp;
        }

        /// <summary>
        /// Rebuilds the find drop-down from the finds of the selected view, leaving it empty when
        /// there is no view. A FindSet gets the folder image and one sub-item per contained find; a
        /// plain find gets the find image.
        /// </summary>
        void PrepareFindMenu()
        {
            btFinds.Items.Clear();
            if (SelectedView == null) return;
            var imgFind = VisualHelper.GetImage("/View/images/find16.png");
            var imgFolder = VisualHelper.GetImage("/View/images/folder16.png");

            foreach (FindBase find in SelectedView.Properties.Finds)
            {
                Odyssey.Controls.RibbonMenuItem findMenu = new Odyssey.Controls.RibbonMenuItem();
                findMenu.DataContext = find;
                findMenu.Header = GetFindHeader(find);
                findMenu.Image = find is FindSet ? imgFolder : imgFind;
                // Only top-level items get the handler; OnFindClicked locates clicked sub-items
                // itself through GetClickedSubMenuItem.
                findMenu.PreviewMouseDown += new MouseButtonEventHandler(OnFindClicked);

                if (find is FindSet)
                {
                    foreach (Find f in find.Finds)
                    {
                        Odyssey.Controls.RibbonMenuItem subMenu = new Odyssey.Controls.RibbonMenuItem();
                        subMenu.Header = GetFindHeader(f);
                        subMenu.Image = imgFind;
                        subMenu.DataContext = f;
                        findMenu.Items.Add(subMenu);
                    }
                }

                btFinds.Items.Add(findMenu);
            }
        }

        void InitFindControls()
        {
            PrepareFindMenu();

            // The button is disabled when the view has no finds or there is no view, since
            // PrepareFindMenu then leaves it empty.
            btFinds.IsEnabled = btFinds.Items.Count > 0;
        }

        /// <summary>
        /// Refreshes every control that depends on the active view or on the selected tabs of both
        /// groups: the column-set combo, the quick-find column list, the two diff column lists and
        /// the find menu. Runs on each SelectedView assignment and after opening files or changing
        /// columns.
        /// </summary>
        void InitControls()
        {
            cbColumns.ItemsSource = ColumnSet.AllColumnSets;
            // after list is refreshed
            PatternViewer.Model.Action a = delegate()
            {
                if (SelectedView != null && SelectedView.Columns != null)
                {
                    cbColumns.SelectedItem = SelectedView.Properties.Columns;
                }
                else
                {
                    cbColumns.SelectedItem = null;
                }
            };
            // The selection is posted to the dispatcher so it runs after the new ItemsSource is
            // processed; cbColumns_SelectionChanged ignores it when it equals the view's own set.
            this.Dispatcher.BeginInvoke(a);
            // Columns of a view change without notice, so the combos over them are refilled here.
            cbQuickFindColumn.GetBindingExpression(ItemsControl.ItemsSourceProperty).UpdateTarget();
            // Each diff column list follows the selected tab of its own tab group, not the active
            // view, and is cleared when that group has no selected tab.
            cbDiffColumns1.ItemsSource = SelectedView1 == null ? null : SelectedView1.Columns.Columns;
            cbDiffColumns2.ItemsSource = SelectedView2 == null ? null : SelectedView2.Columns.Columns;

            InitFindControls();
        }
        /// <summary>
        /// Read-only to callers; it changes only when SelectedView is assigned.
        /// </summary>
        public bool HasSelectedView
        {
            get { return (bool)this.GetValue(HasSelectedViewProperty); }
        }

        /// <summary>
        /// The view of the active tab, or null. Every assignment, even of the same value, stores
        /// both dependency properties and then calls InitControls.
        /// </summary>
        private PatternView SelectedView
        {
            get { return (PatternView)this.GetValue(SelectedViewProperty); }
            set
            {
                this.SetValue(MainWindow.SelectedViewProperty, value);
                this.SetValue(MainWindow.HasSelectedViewProperty, value != null);
                InitControls();
            }
        }

        /// <summary>
        /// Content of the tab control's selected tab, or null when nothing is selected.
        /// </summary>
        PatternView GetSelectedTabContent(TabControl tc)
        {
            TabItem ti = (TabItem)tc.SelectedItem;
            if (ti != null)
            {
                return (PatternView)ti.Content;
            }
            else return null;
        }

        /// <summary>
        /// The selected view of the main group; with SelectedView2 for the second group, these are
        /// the two sides used by diff and scroll lock.
        /// </summary>
        PatternView SelectedView1
        {
            get {return  GetSelectedTabContent(tabControlMain); }
        }

        PatternView SelectedView2
        {
            get { return GetSelectedTabContent(tabControlMain2); }
        }


        /// <summary>
        /// Returns a new two-element array on each read, used as the items of the comparison-type
        /// combo.
        /// </summary>
        public static ComparisonType[] ComparisonTypes
        {
            get
            {
                return new ComparisonType[] {
                    ComparisonType.String,
                    ComparisonType.Number
                };
            }
        }


        /// <summary>
        /// A snapshot list of all tabs, main group first; callers such as MainWindow_Closing can
        /// remove tabs from the tab controls while looping over it.
        /// </summary>
        IList<TabItem> Tabs
        {
            get
            {
                IList<TabItem> list = new List<TabItem>();
                foreach (TabItem ti in tabControlMain.Items) 
                {
                    list.Add(ti);
                }
                foreach (TabItem ti in tabControlMain2.Items) 
                {
                    list.Add(ti);
                }
                return list;
            }
        }

        /// <summary>
        /// Same order as Tabs, with each tab's Content cast to PatternView.
        /// </summary>
        public IList<PatternView> Views
        {
            get
            {
                IList<PatternView> list = new List<PatternView>();
                foreach (var ti in Tabs)
                {
                    list.Add((PatternView)ti.Content);
                }
                return list;
            }
        }
        #endregion

        #region Busy methods

        /// <summary>
        /// Can be set multiple times.
        /// </summary>
        public bool Busy { get { return _busy != 0; } set { SetBusy(value); } }

        /// <summary>
        /// Set as the first step of the constructor; GetQuickFind reads a control through it.
        /// </summary>
        public static MainWindow Default { get { return inst; } }

        /// <summary>
        /// Runs first in a new instance. It opens or creates the per-user key
        /// Software\PatternViewer, and if another process of the same name runs in the same
        /// session, it writes its command-line file name to the Startup value and ends the process,
        /// leaving the running instance to open that file.
        /// </summary>
        void CheckAnotherInstance()
        {
            string subKeyName = @"Software\PatternViewer";
            homeKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(subKeyName,true);
            if (homeKey == null) {
                homeKey=Microsoft.Win32.Registry.CurrentUser.CreateSubKey(subKeyName);
                // A new key starts with an empty Startup value, which tailTimer_Tick reads as no
                // pending request.
                homeKey.SetValue("Startup", "");
            }
            string prev = (string) homeKey.GetValue("Startup");

            // Matching is by process name, so any running copy of the same executable counts;
            // processes in other sessions are skipped.
            Process[] processList = Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName);
            foreach (Process process in processList)
            {
                if (process.Id != Process.GetCurrentProcess().Id &&
                    process.SessionId == Process.GetCurrentProcess().SessionId)
                {
                    string fname = GetCommandLineFileName();
                    // A colon stands for a start without a file, and the running instance then
                    // only comes to the front; any other non-empty value is a path to open.
                    homeKey.SetValue("Startup", fname==null?":":fname);
                    // Environment.Exit ends the process from inside the constructor, before the
                    // window is shown.
                    Environment.Exit(0);
                }
            }
        }

        /// <summary>
        /// Ticks on the UI thread every second once EnableTailTimer runs; the handler both serves
        /// hand-offs from other instances and drives tailing.
        /// </summary>
        DispatcherTimer tailTimer = new DispatcherTimer();

        /// <summary>
        /// Polls the Startup value written by CheckAnotherInstance. While Busy, the request stays
        /// in the registry for a later tick; otherwise it is cleared and acted on, and only ticks
        /// with no request count toward tailing.
        /// </summary>
        void tailTimer_Tick(object sender, EventArgs e)
        {
            string fname = (string) homeKey.GetValue("Startup");
            if (!string.IsNullOrEmpty(fname))
            {
                // Any pending request, a path or a colon, brings the window to the front on every
                // tick until it is handled.
                this.Activate();
            }

            if (Busy) // dont switch tabs while a background process is running
            {
                // Busy ticks still count, so the first idle tick afterwards can tail at once: a
                // count of 3 becomes 4, which is over 2.
                tickCount ++;
            }
            else
            {
                // The value is cleared before the file is opened, so the next tick does not see
                // the same request again.
                homeKey.SetValue("Startup", "");
                if (fname == ":")
                {
                    return;
                }

                if (!string.IsNullOrEmpty(fname))
                {
                    // An MRU entry for the path is reused if there is one, so the stored
                    // properties for that path go with the file; otherwise a fresh
                    // PatternViewProperties holds just the path.
                    PatternViewProperties f = GetFileInfo(fname);
                    if (f ==null)
                    {
                        f = new PatternViewProperties();
                        f.PathName = fname;
                    }
                    OpenFile(f);
                    return;
                }

                // Starting from 0, idle ticks raise the count to 1, 2 and 3; at 3 every view gets
                // OnTailTick and the count restarts, so tailing runs about every three seconds.
                if (++tickCount > 2)
                {
                    tickCount = 0;

                    foreach (PatternView pv in Views)
                    {
                        pv.OnTailTick();
                    }
                }
            }
        }

        #endregion

        #region constructor

        ILog Log = LogManager.GetLogger(typeof(MainWindow));

        /// <summary>
        /// Quick-find history, most recent first; replaced from ConfigHelper in the constructor and
        /// bound to cbQuickFindText.
        /// </summary>
        ObservableCollection<string> quickFinds = new ObservableCollection<string>();

        /// <summary>
        /// Order matters: the instance check runs before any configuration is read, configuration
        /// is read before InitializeComponent, controls are filled after it, and the MRU list is
        /// loaded before the command-line file is looked up in it.
        /// </summary>
        public MainWindow()
        {

            inst = this;

            AppDomain.CurrentDomain.UnhandledException += new
            UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);

            // Both the formatting culture and the UI culture of the UI thread are fixed to en-US,
            // so number and date formatting on it does not depend on machine settings.
            System.Threading.Thread.CurrentThread.CurrentCulture = System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("en-US");

            this.Title = "Pattern Viewer " + Config.Version.ToString() + " Beta";

            CheckAnotherInstance();

            Lic = Util.CheckLicense(true);
         
            // Logging is configured only here, from log4net.xml resolved against the current
            // directory.
            log4net.Config.XmlConfigurator.Configure(new FileInfo("log4net.xml"));
            Log.Info("Version=" + Config.Version);
            Log.Info(".NET Version=" + System.Runtime.InteropServices.RuntimeEnvironment.GetSystemVersion());

            Xceed.Wpf.DataGrid.Samples.XceedDeploymentLicense.SetLicense();

            // reads static information about columns,variables and quickFinds
            ConfigHelper.Default.ReadVariables();
            ConfigHelper.Default.ReadColumns();
            quickFinds = ConfigHelper.Default.ReadQuickFinds();
            // reads saved searches
            SavedSearches = ConfigHelper.Default.ReadSearches();
            preferences = ConfigHelper.Default.ReadPreferences();
            skin = preferences.Skin;

            // Every later preference change is pushed to the open views and saved by
            // preferences_PropertyChanged.
            preferences.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(preferences_PropertyChanged);

            // Named controls exist only after InitializeComponent, so all ItemsSource and handler
            // setup comes after it.
            InitializeComponent();

            gallery.SelectedIndex = 0;
            Odyssey.Controls.Classes.SkinManager.SkinId = skin.Id;
            cbQuickFindText.ItemsSource = quickFinds;
            cbDiffVariables.ItemsSource = VariableSet.AllVariableSets;
            cbDiffVariables.SelectedItem = VariableSet.DefaultVariableSet;
            cbColumns.ItemsSource = ColumnSet.AllColumnSets;
            cbComparisonType.ItemsSource = ComparisonTypes;

            // Both tab groups share one handler, so the latest selection change in either group
            // decides the active tab.
            tabControlMain.SelectionChanged += new SelectionChangedEventHandler(TabControl_SelectionChanged);
            tabControlMain2.SelectionChanged += new SelectionChangedEventHandler(TabControl_SelectionChanged);
            // CloseTabEvent is routed, so one handler on the window serves the close button of
            // every tab in both groups.
            this.AddHandler(CustomTab.CloseableTabItem.CloseTabEvent, new RoutedEventHandler(OnCloseTab));

            // Moving keyboard focus into a group makes its selected tab the active one, even when
            // its selection did not change.
            tabControlMain.IsKeyboardFocusWithinChanged += new DependencyPropertyChangedEventHandler(TabControlMain_IsKeyboardFocusWithinChanged);
            tabControlMain2.IsKeyboardFocusWithinChanged += new DependencyPropertyChangedEventHandler(TabControlMain_IsKeyboardFocusWithinChanged);
            
            // The window is its own DataContext, so bindings in its markup resolve against these
            // properties.
            this.DataContext = this;
            SelectedTab = null;
            // MRUFiles must be loaded before OnOpenCommandLine, whose posted open looks the path
            // up in it.
            PrepareMRUFiles();
            OnOpenCommandLine();

            Application.Current.MainWindow = this;
            // The application ends when this window closes.
            Application.Current.ShutdownMode = ShutdownMode.OnMainWindowClose;
            this.Closing += new System.ComponentModel.CancelEventHandler(MainWindow_Closing);
        }

        /// <summary>
        /// Handler for exceptions no code caught; a thrown object that is not an Exception is
        /// wrapped so ExceptionHandler always gets one.
        /// </summary>
        void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Exception ex = e.ExceptionObject as Exception;
            if (ex == null) ex = new Exception("Unhandled exception:" + e.ExceptionObject);
            ExceptionHandler.Handle("Unexpected Error:", ex);
        }

        /// <summary>
        /// Closes and disposes every tab through the Tabs snapshot, then saves the MRU list.
        /// </summary>
        void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            foreach (TabItem ti in Tabs)
            {
                CloseTab(ti, true);
            }
            ConfigHelper.Default.SaveMRUFiles(MRUFiles);
        }

        /// <summary>
        /// Only FontFamily and FontSize are pushed to the open views' grids, but any property
        /// change is saved.
        /// </summary>
        void preferences_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            foreach (var pv in Views)
            {
                if (e.PropertyName == nameof(preferences.FontFamily))
                {
                    pv.grid.FontFamily = preferences.FontFamily;
                }
                if (e.PropertyName == nameof(preferences.FontSize))
                {
                    pv.grid.FontSize = preferences.FontSize;
                }
            }
            ConfigHelper.Default.SavePreferences(preferences);
        }

        #endregion



        #region private members
        private static MainWindow inst = null;
        public ObservableCollection<FindBase> SavedSearches;
        /// <summary>
        /// Nesting count behind Busy; above 0 means busy.
        /// </summary>
        private int _busy = 0;
        /// <summary>
        /// Most recently used files, newest first, kept at 10 or fewer by AdjustMRU; bound to
        /// OpenButton's drop-down.
        /// </summary>
        public ObservableCollection<PatternViewProperties> MRUFiles;
        private Preferences preferences ;
        /// <summary>
        /// Scroll offsets of the main-group and second-group views, taken when scroll lock starts
        /// or Shift is held; synced scrolling is applied as a difference from them.
        /// </summary>
        private int startVOffset1, startVOffset2;
        private Lic lic;
        private PatternViewerSkin skin;
        /// <summary>
        /// Per-user Software\PatternViewer key, kept open so the timer can poll the Startup value.
        /// </summary>
        private RegistryKey homeKey;
        /// <summary>
        /// Counts timer ticks toward the next tail pass.
        /// </summary>
        private int tickCount;

        /// <summary>
        /// Busy = true adds one level and false removes one, never going below 0. Two true calls
        /// and one false leave the wait cursor on; a further false brings back the arrow cursor.
        /// </summary>
        private void SetBusy(bool busy)
        {
            _busy = busy ? _busy + 1 : _busy - 1;
            if (_busy < 0) _busy = 0;
            // The cursor may only be set on the UI thread; from another thread the same update
            // runs synchronously through Dispatcher.Invoke.
            if (this.Dispatcher.CheckAccess())
            {
                if (_busy == 0)
                {
                    this.Cursor = Cursors.Arrow;
                }
                else
                {
                    this.Cursor = Cursors.Wait;
                }
            }
            else
            {
                PatternViewer.Model.Action a = delegate()
                {
                    if (_busy == 0)
                    {
                        this.Cursor = Cursors.Arrow;
                    }
                    else
                    {
                        this.Cursor = Cursors.Wait;
                    }
                };
                this.Dispatcher.Invoke(a);
            }
        }

        #endregion


        #region Event handlers

        /// <summary>
        /// Checks the line limit, then builds DiffParam from both tab groups' selected views, the
        /// chosen columns, their current rows as start points and the variable set, and runs
        /// DiffHelper. Both views are present here because OnCanDiff enables the command only then.
        /// </summary>
        private void OnDiff(object sender, RoutedEventArgs e)
        {
            uint maxLines;
            // UInt32 parsing rejects non-numbers, negative values and group separators, so '-5' or
            // '20,000' fail here, while '0' parses and is caught by the range check below.
            if (!UInt32.TryParse(txtDiffMaxLines.Text, out maxLines))
            {
                MessageBox.Show(
                    this,
                   "Enter a number between 1 and 20,000 for number of lines to compare",
                   "Diff",
                   MessageBoxButton.OK,
                   MessageBoxImage.Exclamation);
                return;

            }

            // Valid counts are 1 to 20000 inclusive.
            if (maxLines < 1 || maxLines > 20000)
            {
                MessageBox.Show(
                    this,
                   "Enter a number between 1 and 20,000 for number of lines to compare",
                   "Diff",
                   MessageBoxButton.OK,
                   MessageBoxImage.Exclamation);
                return;

            }
            Log.Info("Diff " + SelectedView1.Properties.PathName + " , " + SelectedView2.Properties.PathName);
            DiffParam p = new DiffParam();
            p.view1 = SelectedView1;
            p.view2 = SelectedView2;
            p.column1 = (ColumnInfo)cbDiffColumns1.SelectedItem;
            p.column2 = (ColumnInfo)cbDiffColumns2.SelectedItem;
            // Comparison starts at each view's current row; OnCanDiff requires both to be visible
            // rows.
            p.start1 = SelectedView1.GlobalCurrentItem;
            p.start2 = SelectedView2.GlobalCurrentItem;
            p.vars = (VariableSet)cbDiffVariables.SelectedItem;
            p.maxLines = maxLines;
            p.includeHiddenRows = chkIncludeHiddenRows.IsChecked.Value;
            Log.Info("Diff params= " + p);
            DiffHelper dh = new DiffHelper();
            dh.Run(p);
        }


        /// <summary>
        /// Tail is available only for a view whose properties allow it.
        /// </summary>
        private void OnCanTail(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = SelectedView != null && SelectedView.Properties.CanTail;
        }

        /// <summary>
        /// Raised both when focus enters and when it leaves a tab group; either way the active tab
        /// becomes that group's selected tab.
        /// </summary>
        void TabControlMain_IsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var tc = (TabControl)sender;
            SelectedTab = tc.SelectedItem as CustomTab.CloseableTabItem;
        }


        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var tc = (TabControl)sender;
            SelectedTab = tc.SelectedItem as CustomTab.CloseableTabItem;
            // Any tab change turns scroll lock off, so a new pair of views starts unlinked.
            ScrollLockButton.IsChecked = false;
        }

        /// <summary>
        /// Closes and disposes the tab that raised CloseTabEvent.
        /// </summary>
        private void OnCloseTab(object source, RoutedEventArgs args)
        {
            TabItem ti = args.Source as TabItem;
            CloseTab(ti, true);
        }

        /// <summary>
        /// Selects the tab in its own tab control and gives it keyboard focus.
        /// </summary>
        void FocusTab(TabItem tabItem)
        {
            TabControl tc = tabItem.Parent as TabControl;
            tc.SelectedItem = tabItem;
            tabItem.Focus();
        }

        /// <summary>
        /// Detaches a tab from its tab control and disposes its view when dispose is true;
        /// OnMoveTab passes false to keep the view. When a group becomes empty, the split layout is
        /// removed, and if the empty one is the main group, all tabs of the second group move into
        /// it first.
        /// </summary>
        void CloseTab(TabItem tabItem,bool dispose)
        {
            if (tabItem != null)
            {
                PatternView pv = (PatternView)tabItem.Content;
                Log.Info("Close tab " + tabItem.Header);
                var tc = tabItem.Parent as TabControl;
                if (tc != null)
                {
                    tc.Items.Remove(tabItem);
                }
                if (dispose)
                {
                    Log.Info("Dispose tab " + tabItem.Header);
                    pv.Dispose();
                }

                if (tc.Items.Count == 0)
                {
                    // Example: the main group holds A and the second holds B and C; closing A
                    // moves B and C to the main group, focuses B and collapses the second group.
                    if (tc == tabControlMain)
                    {
                        bool moved = false;
                        while (tabControlMain2.Items.Count != 0) 
                        {
                            var tab = tabControlMain2.Items[0];
                            tabControlMain2.Items.Remove(tab);
                            tabControlMain.Items.Add(tab);
                            moved = true;
                        }
                        if (moved)
                        {
                            FocusTab((TabItem)tabControlMain.Items[0]);
                        }
                    }
                    // The second group's row and column get zero size and zero minimum, undoing
                    // the 50 minimum set by the tab-group commands, and both splitters are hidden.
                    tabControlMain2.Visibility = Visibility.Collapsed;
                    GridMain.RowDefinitions[2].MinHeight = 0;
                    GridMain.ColumnDefinitions[2].MinWidth = 0;
                    GridMain.ColumnDefinitions[2].Width = new GridLength(0);
                    GridMain.RowDefinitions[2].Height = new GridLength(0);
                    HorizontalSplitter.Visibility = Visibility.Collapsed;
                    VerticalSplitter.Visibility = Visibility.Collapsed;
                }
            }
        }
        /// <summary>
        /// Moves the active tab to the other group by detaching it without disposal. A tab from the
        /// main group goes to the second only if that group still has tabs after the detach;
        /// otherwise it returns to the main group.
        /// </summary>
        private void OnMoveTab(object sender, ExecutedRoutedEventArgs e)
        {
            TabItem ti = SelectedTab;
            TabControl from = ti.Parent as TabControl;

            Log.Info("Move tab " + ti.Header);
            CloseTab(ti, false);

            // Example: main holds only A and the second holds B. Detaching A empties main, so B
            // moves there and the split closes; the second group is then empty and A is appended
            // to main, giving B, A.
            if (from == tabControlMain && tabControlMain2.Items.Count > 0)
            {
                tabControlMain2.Items.Add(ti);
                tabControlMain2.SelectedItem = ti;
                return;
            }

            tabControlMain.Items.Add(ti);
            tabControlMain.SelectedItem = ti;
        }

        /// <summary>
        /// Each step adds 15 pixels to the current-row status box and 1 to StatusHeight;
        /// OnCollapseStatus undoes one step.
        /// </summary>
        private void OnExpandStatus(object sender, RoutedEventArgs e)
        {
            txtCurrentRowStatus.Height += 15;
            StatusHeight++;
        }

        private void OnCollapseStatus(object sender, RoutedEventArgs e)
        {
            txtCurrentRowStatus.Height -= 15;
            StatusHeight--;
        }

        /// <summary>
        /// Status refresh after a data transfer shows the active view's current row.
        /// </summary>
        void OnStatusUpdated(object sender, DataTransferEventArgs args)
        {
            OnStatusChange(null, null);
        }

        /// <summary>
        /// Shows the matches of a highlighted row in that row's colours, through OnStatusChange.
        /// </summary>
        public void DisplayHighlightStatus(PatternViewStatus sender,RowModel row)
        {
            OnStatusChange(row, sender.GetMatches(row));
        }

        /// <summary>
        /// Three states: a non-empty match list for a highlighted row is shown in the row's
        /// colours; otherwise the active view's current row is shown black on white; with neither,
        /// the status box is hidden and the background reset to white.
        /// </summary>
        void OnStatusChange(RowModel row, IList<MatchText> status)
        {
            if (status != null && status.Count > 0)
            {
                txtCurrentRowStatus.Visibility = Visibility.Collapsed;
                txtHighlightRowStatus.Visibility = Visibility.Visible;
                statusBorder.Background = BrushHelper.GetBrush(row.Background);
                txtHighlightRowStatus.Foreground = BrushHelper.GetBrush(row.Foreground);
                DisplayStatus(status, txtHighlightRowStatus);
            }
            else if (SelectedView != null && SelectedView.Status.CurrentRow != null)
            {
                txtHighlightRowStatus.Visibility = Visibility.Collapsed;
                txtCurrentRowStatus.Visibility = Visibility.Visible;
                statusBorder.Background = Brushes.White;
                txtCurrentRowStatus.Foreground = Brushes.Black;
                DisplayStatus(SelectedView.Status.GetMatches(SelectedView.Status.CurrentRow), txtCurrentRowStatus);
            }
            else
            {
                statusBorder.Background = Brushes.White;
                txtCurrentRowStatus.Visibility = Visibility.Hidden;
                txtHighlightRowStatus.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Matches of type Match are written in bold and underlined. A null list gives an empty
        /// document.
        /// </summary>
        void DisplayStatus(IList<MatchText> status, RichTextBox tb)
        {
            FlowDocument doc = new FlowDocument();
            Paragraph p = new Paragraph();
            doc.Blocks.Add(p);
            if (status != null)
            {

                foreach (var mt in status)
                {
                    Run r = new Run(mt.Text);
                    if (mt.Type == MatchText.MatchType.Match)
                    {
                        r.FontWeight = FontWeights.Bold;
                        r.TextDecorations = TextDecorations.Underline;
                    }
                    p.Inlines.Add(r);
                }
            }
            // The box gets a new document on each call, so earlier text is dropped.
            tb.Document = doc;
        }

        /// <summary>
        /// Last progress value passed to ShowProgress and time of the last drawn update, used to
        /// throttle progress drawing.
        /// </summary>
        int lastVal = 0;
        DateTime lastProgressUpdate = DateTime.Now;

        /// <summary>
        /// Hides the bar through the dispatcher, so it can be called from any thread.
        /// </summary>
        public void ClearProgress()
        {
            PatternViewer.Model.Action action = delegate()
            {

                pgBar.Visibility = Visibility.Hidden;
            };

            Dispatcher.BeginInvoke(action);
        }

        /// <summary>
        /// Callable from any thread, because drawing is posted to the dispatcher. A repeated value
        /// is skipped, and a changed value is drawn only if 100 ms have passed since the last drawn
        /// one; it is then clamped to 0..100, so 150 shows as 100 and -3 as 0.
        /// </summary>
        public void ShowProgress(int val)
        {
            if (val == lastVal) return;
            lastVal = val;

            TimeSpan ts = DateTime.Now - lastProgressUpdate;
            if (ts.TotalMilliseconds < 100) return;
            System.Threading.Thread.Sleep(1);

            lastProgressUpdate = DateTime.Now;

            PatternViewer.Model.Action action = delegate()
            {

                if (pgBar.Visibility != Visibility.Visible)
                {
                    pgBar.Visibility = Visibility.Visible;
                }
                if (val < 0) val = 0;
                if (val > 100) val = 100;
                pgBar.Value = val;
            };

            Dispatcher.BeginInvoke(action);
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
        }

        /// <summary>
        /// Close raises Closing, where all tabs are disposed and the MRU list is saved.
        /// </summary>
        private void OnCloseApplication(object sender,
            ExecutedRoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Makes a closeable tab holding a new PatternView for the given properties, with the
        /// header from props.Title and fonts from preferences, and adds it to the main group.
        /// Selecting it raises SelectionChanged, which makes it the active tab.
        /// </summary>
        PatternView NewTab(PatternViewProperties props)
        {
            Log.Info("New tab " + props.Title);

            var item = new CustomTab.CloseableTabItem();
            item.Header = props.Title;

            PatternView pv = new PatternView(props);
            pv.grid.FontFamily = preferences.FontFamily;
            pv.grid.FontSize = preferences.FontSize;
            pv.HorizontalAlignment = HorizontalAlignment.Stretch;
            pv.VerticalAlignment = VerticalAlignment.Stretch;
            item.Content = pv;
          
            tabControlMain.Items.Add(item);
            tabControlMain.SelectedItem = item;
            // Every view reports its scrolling here so scroll lock can mirror it.
            pv.VerticalScrollChangedEvent += new VerticalScrollChanged(PatternViewBase_VerticalScrollChangedEvent);
            return pv;

        }

        /// <summary>
        /// Item scrolling is turned on for the two selected views only.
        /// </summary>
        private void OnScrollLockChecked(object sender, RoutedEventArgs e)
        {
            Log.Info("scroll lock ");
            if (SelectedView1 != null) SelectedView1.SetItemScrollingBehavior(true);
            if (SelectedView2 != null) SelectedView2.SetItemScrollingBehavior(true);
        }

        /// <summary>
        /// Turns item scrolling off for every open view, not just the two selected, so no view
        /// keeps it after unlock.
        /// </summary>
        private void OnScrollLockUnchecked(object sender, RoutedEventArgs e)
        {
            Log.Info("scroll unlock ");
            foreach (var pv in Views)
            {
                pv.SetItemScrollingBehavior(false);
            }
        }

        /// <summary>
        /// Records both selected views' offsets as the baseline for synced scrolling; both groups
        /// must have a selected view, since both offsets are read.
        /// </summary>
        private void OnScrollLock(object sender, ExecutedRoutedEventArgs e)
        {
            startVOffset1 = SelectedView1.VerticalScrollOffset;
            startVOffset2 = SelectedView2.VerticalScrollOffset;
        }

        /// <summary>
        /// While scroll lock is on, a scroll in one selected view moves the other by the same
        /// amount from the recorded baselines. Example: baselines 100 and 40; the main view scrolls
        /// to 130, a difference of 30, so the second is set to 70. Holding Shift records both
        /// baselines again instead, which lets the user realign the views.
        /// </summary>
        private void PatternViewBase_VerticalScrollChangedEvent(object sender, int verticalOffset)
        {


            if (IsScrollLocked)
            {
                PatternViewBase pv = (PatternViewBase)sender;
                // Scrolling in views that are not the selected view of either group is ignored.
                if (pv != SelectedView1 && pv != SelectedView2) return;
                bool shiftPress = Util.IsKeyDown(Key.LeftShift) || Util.IsKeyDown(Key.RightShift);
                if (shiftPress)
                {
                    startVOffset1 = SelectedView1.VerticalScrollOffset;
                    startVOffset2 = SelectedView2.VerticalScrollOffset;
                    return;
                }
                else
                {
                    if (pv == SelectedView1)
                    {
                        int diff = verticalOffset - startVOffset1;
                        SelectedView2.SetVerticalScrollOffset(startVOffset2 + diff);
                    }
                    else
                    {
                        int diff = verticalOffset - startVOffset2;
                        SelectedView1.SetVerticalScrollOffset(startVOffset1 + diff);
                    }
                }
            }
        }

        /// <summary>
        /// Counter behind the Untitled1, Untitled2, ... titles; it only grows during the session.
        /// </summary>
        private int newTabCount = 0;
        private void OnNew(object sender, ExecutedRoutedEventArgs e)
        {
            string name = "Untitled";
            string title = name + (++newTabCount).ToString();
            PatternViewProperties props = new PatternViewProperties();
            props.Title = title;
            NewTab(props);
            // New tabs start with the default column set; the resulting selection change applies
            // it through cbColumns_SelectionChanged if it differs from the view's set.
            cbColumns.SelectedItem = ColumnSet.DefaultColumnSet;
        }


        /// <summary>
        /// First MRU entry whose path equals the given one exactly, or null; a null path gives
        /// null.
        /// </summary>
        PatternViewProperties FindMRU(string path) 
        {
            if (path == null) return null;
            foreach (var v in MRUFiles) 
            {
                if (v.PathName == path) return v;
            }
            return null;
        }

        private void OnOpenMRU(object sender, RoutedEventArgs e)
        {
            MenuItem mi = (MenuItem)sender;
            // The MRU drop-down items carry their PatternViewProperties entry as Header.
            PatternViewProperties pv = (PatternViewProperties)mi.Header;
            OpenFile(pv);
        }

        /// <summary>
        /// Moves the entry with the same path to the front, or inserts the given properties at the
        /// front and trims the list to 10. Example: with 10 entries, a new file makes 11 and the
        /// last, oldest entry is removed. The list is saved either way.
        /// </summary>
        void AdjustMRU(PatternViewProperties file)
        {
            PatternViewProperties v = GetFileInfo(file.PathName);

            if (v != null)
            {
                // Paths are compared with exact string equality, and the entry already in the list
                // is the one moved, not the passed object.
                if (MRUFiles.IndexOf(v) != 0)
                {
                    MRUFiles.Move(MRUFiles.IndexOf(v), 0);
                }
            }
            else
            {
                MRUFiles.Insert(0, file);
                if (MRUFiles.Count > 10) MRUFiles.RemoveAt(MRUFiles.Count - 1);
            }

            ConfigHelper.Default.SaveMRUFiles(MRUFiles);
        }

        /// <summary>
        /// Loads the MRU list and binds it to OpenButton. If it is empty at startup, a drop-down
        /// click opens the file dialog, as long as the list is still empty at click time.
        /// </summary>
        void PrepareMRUFiles()
        {

            MRUFiles = ConfigHelper.Default.ReadMRUFiles();
            OpenButton.ItemsSource = MRUFiles;
            if (MRUFiles.Count == 0)
            {
                OpenButton.DropdownClicked += new Odyssey.Controls.OnDropdownClicked(() =>
                {
                    if (MRUFiles.Count == 0)
                    {
                        OnOpen(null, null);
                    }
                }
                );
            }
        }

        /// <summary>
        /// Same lookup as FindMRU without the null guard.
        /// </summary>
        PatternViewProperties GetFileInfo(string fileName)
        {
            foreach (PatternViewProperties pv in MRUFiles)
            {
                if (pv.PathName == fileName)
                    return pv;
            }
            return null;
        }

        /// <summary>
        /// Opens a file in a new tab unless the path does not exist or is already open in either
        /// group, in which case a message is shown or the open tab is focused. The finally block
        /// pairs the Busy increment with a decrement on every return path.
        /// </summary>
        void OpenFile(PatternViewProperties file)
        {
            Log.Info("Open file " + file.PathName);

            try
            {
                Busy = true;
                GC.Collect();
                if (!File.Exists(file.PathName))
                {
                    MessageBox.Show(
                        this,
                       "Could not find file:" + file.PathName,
                       "File not found",
                       MessageBoxButton.OK,
                       MessageBoxImage.Exclamation);
                    return;
                }

                foreach (TabItem ti in Tabs)
                {
                    PatternView pv = (PatternView)ti.Content;
                    if (pv.Properties.PathName == file.PathName)
                    {
                        FocusTab(ti);
                        return;
                    }

                }

                // The tab title is the full path.
                file.Title = file.PathName;
                var nv = NewTab(file);
                // The tab is added before Load, so the view is already in the window while it
                // loads.
                nv.Load();

                // The MRU list changes only after a new tab was opened, and InitControls then
                // refreshes the controls for the new view.
                AdjustMRU(file);
                InitControls();
            }
            finally
            {
                Busy = false;
            }

        }

        /// <summary>
        /// A path already in the MRU list reuses its stored properties; otherwise a new entry with
        /// only PathName set is made.
        /// </summary>
        private void OnOpen(object sender, ExecutedRoutedEventArgs e)
        {
            Log.Info("Open file dialog");
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            bool? result = dlg.ShowDialog();
            if (result == true)
            {
                PatternViewProperties file = GetFileInfo(dlg.FileName);
                if (file == null)
                {
                    file = new PatternViewProperties();
                    file.PathName = dlg.FileName;
                }
                OpenFile(file);
            }
        }

        /// <summary>
        /// Adds the tick handler and starts the one-second timer; OnOpenCommandLine calls it once
        /// on each of its paths.
        /// </summary>
        private void EnableTailTimer()
        {
            tailTimer.Tick += new EventHandler(tailTimer_Tick);
            tailTimer.Interval = new TimeSpan(0, 0, 1);// 1 second
            tailTimer.IsEnabled = true;
        }

        /// <summary>
        /// Element 0 is the program itself, so the first real argument is the file to open; further
        /// arguments are ignored.
        /// </summary>
        string GetCommandLineFileName()
        {
            string[] args = Environment.GetCommandLineArgs();
            if (args.Length >1)
            {
                return args[1];
            }
            return null;
        }

        /// <summary>
        /// Opens the command-line file, if any, after the constructor returns by posting the work
        /// to the dispatcher, and returns whether a file was given. The tail timer starts after
        /// that open, or at once when there is no file.
        /// </summary>
        private bool OnOpenCommandLine()
        {
            string fname = GetCommandLineFileName();
            Log.Info("cmd line file=" + fname);

            PatternViewer.Model.Action action = delegate()
            {
                PatternViewProperties file = GetFileInfo(fname);
                if (file == null)
                {
                    file = new PatternViewProperties();
                    file.PathName = fname;
                }
                OpenFile(file);
                EnableTailTimer();
            };

            if (fname != null)
            {
                this.Dispatcher.BeginInvoke(action);
                return true;
            }
            else
            {
                EnableTailTimer();
                return false;
            }
        }

        /// <summary>
        /// Shows the second group below the main one in row 2, with a 50/50 star split and a
        /// 50-pixel minimum, then moves the active tab into it.
        /// </summary>
        private void OnHorizontalTabGroup(object sender, ExecutedRoutedEventArgs e)
        {
            Log.Info("HorizontalTabGroup");
            Grid.SetRow(tabControlMain2, 2);
            Grid.SetColumn(tabControlMain2, 0);
            GridMain.RowDefinitions[0].Height = new GridLength(50, GridUnitType.Star);
            GridMain.RowDefinitions[2].Height = new GridLength(50, GridUnitType.Star);
            GridMain.RowDefinitions[2].MinHeight = 50; // unlock min height
            tabControlMain2.Visibility = Visibility.Visible;
            HorizontalSplitter.Visibility = Visibility.Visible;

            var ti = SelectedTab;

            tabControlMain.Items.Remove(ti);
            tabControlMain2.Items.Add(ti);
            tabControlMain2.SelectedItem = ti;
            tabControlMain2.Margin = new Thickness(3, 0, 3, 3);
        }

        /// <summary>
        /// Same as OnHorizontalTabGroup, but the second group goes in column 2 beside the main one
        /// and the vertical splitter is shown.
        /// </summary>
        private void OnVerticalTabGroup(object sender, ExecutedRoutedEventArgs e)
        {
            Log.Info("VerticalTabGroup");
            Grid.SetRow(tabControlMain2, 0);
            Grid.SetColumn(tabControlMain2, 2);
            GridMain.ColumnDefinitions[0].Width = new GridLength(50, GridUnitType.Star);
            GridMain.ColumnDefinitions[2].Width = new GridLength(50, GridUnitType.Star);
            GridMain.ColumnDefinitions[2].MinWidth = 50;
            tabControlMain2.Visibility = Visibility.Visible;
            VerticalSplitter.Visibility = Visibility.Visible;
            var ti = SelectedTab;

            tabControlMain.Items.Remove(ti);
            tabControlMain2.Items.Add(ti);
            tabControlMain2.SelectedItem = ti;
            tabControlMain2.Margin = new Thickness(0, 3, 3, 3);
        }

        private void OnHasSelectedView(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = SelectedView != null;
        }

        /// <summary>
        /// A second group can be opened only when the main group has at least two tabs and the
        /// second is unused, so the main group keeps at least one tab after the move.
        /// </summary>
        private void CanHaveTabGroup(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = tabControlMain.Items.Count > 1 && tabControlMain2.Items.Count == 0;
        }

        private void OnHasTabGroups(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = tabControlMain2.Items.Count > 0;
        }

        private void OnHasSelectedRows(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = SelectedView != null && SelectedView.HasSelectedRows;
        }

        /// <summary>
        /// Rows cannot be deleted with no view, no data, or when the selection is a single child
        /// row.
        /// </summary>
        private void OnCanDeleteRows(object sender, CanExecuteRoutedEventArgs e)
        {
            if (SelectedView == null || SelectedView.DataSource == null)
            {
                e.CanExecute = false;
            }
            else if (SelectedView.HasSingleChildRowSelected)
            {
                e.CanExecute = false;
            }
            else
            {
                e.CanExecute = SelectedView.HasSelectedRows;
            }

        }

        private void OnHasHiddenRows(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = SelectedView != null && SelectedView.DataSource != null && SelectedView.DataSource.HiddenRowCount > 0;
        }

        private void OnHasBookmarks(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = SelectedView != null && SelectedView.BookMarks.Matches.Count > 0;
        }

        private void OnHasSelectedBoldRows(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = SelectedView != null && SelectedView.HasSelectedRows;
        }

        private void OnHasSelectedItalicRows(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = SelectedView != null && SelectedView.HasSelectedRows;
        }

        private void OnCanExecuteQuickFind(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = SelectedView != null;
            cbQuickFindText.IsEnabled = e.CanExecute;
            cbQuickFindExpressionType.IsEnabled = e.CanExecute;
            chkQuickFindMatchCase.IsEnabled = e.CanExecute;
            chkQuickFindSearchInAllColumns.IsEnabled = e.CanExecute;
            cbQuickFindColumn.IsEnabled = e.CanExecute && chkQuickFindSearchInAllColumns.IsChecked == false;
        }

        private void OnHasRows(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = SelectedView != null &&
                SelectedView.DataSource != null && SelectedView.DataSource.Count > 0;
        }

        /// <summary>
        /// Paste needs text on the clipboard and a current row that is either absent or top-level,
        /// never a child row.
        /// </summary>
        public void OnCanPasteRows(object sender, CanExecuteRoutedEventArgs e)
        {
            if (SelectedView == null || !System.Windows.Clipboard.ContainsText())
            {
                e.CanExecute = false;
                return;
            }

            e.CanExecute = SelectedView.GlobalCurrentItem == null || SelectedView.GlobalCurrentItem.Parent == null;
        }

        /// <summary>
        /// The row commands from here on forward to the same-named method of the active view with
        /// null arguments.
        /// </summary>
        private void OnCopyRows(object sender, ExecutedRoutedEventArgs e)
        {
            SelectedView.OnCopyRows(null, null);
        }

        private void OnCopyRowsWithFormating(object sender, ExecutedRoutedEventArgs e)
        {
            SelectedView.OnCopyRowsWithFormating(null, null);
        }

        private void OnCutRows(object sender, ExecutedRoutedEventArgs e)
        {
            SelectedView.OnCutRows(null, null);
        }

        private void OnPasteRows(object sender, ExecutedRoutedEventArgs e)
        {
            SelectedView.OnPasteRows(null, null);
        }

        private void OnInsertRows(object sender, ExecutedRoutedEventArgs e)
        {
            SelectedView.OnInsertRows(null, null);
        }

        private void OnDeleteRows(object sender, ExecutedRoutedEventArgs e)
        {
            SelectedView.OnDeleteSelectedRows(null, null);
        }

        private void OnSelectAllRows(object sender, ExecutedRoutedEventArgs e)
        {
            SelectedView.OnSelectAllRows(null, null);
        }

        private void OnInvertSelection(object sender, ExecutedRoutedEventArgs e)
        {
            SelectedView.OnInvertSelection(null, null);
        }

        private void OnEditColumns(object sender, RoutedEventArgs e)
        {
            Log.Info("EditColumns");
            ColumnWindow cw = new ColumnWindow();
            cw.ShowDialog();
        }

        /// <summary>
        /// Replaces AllColumnSets with the result of ObjectHelper.Clone on the edited sets,
        /// re-applies columns in every open view, saves columns and the MRU list, and refreshes the
        /// controls, all while Busy.
        /// </summary>
        public void ApplyColumnChanges(ObservableCollection<ColumnSet> cols)
        {
            try
            {
                Busy = true;
                Log.Info("Apply col changes");
                ColumnSet.AllColumnSets = ObjectHelper.Clone(cols);
                foreach (var pv in Views)
                {

                    pv.ApplyColumnChanges();
                }
                ConfigHelper.Default.SaveColumns();
                ConfigHelper.Default.SaveMRUFiles(MRUFiles);
                InitControls();
            }
            finally { Busy = false; }
        }

        /// <summary>
        /// Applies the chosen column set to the active view, stores its Id in the view's properties
        /// and saves the MRU list.
        /// </summary>
        private void cbColumns_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Skips the case of no view and the selection InitControls makes to mirror the view's
            // own set, so nothing is re-applied then.
            if ((SelectedView == null || cbColumns.SelectedItem == SelectedView.Properties.Columns))
                return;
            try
            {
                Busy = true;
                ColumnSet cset = cbColumns.SelectedItem as ColumnSet;
                // A cleared selection does nothing; the return still passes through finally and
                // ends Busy.
                if (cset == null) return;
                Log.Info("Selected col=" + cset);

                SelectedView.Properties.ColumnSetId = cset.Id;
                SelectedView.ApplyColumnChanges();
                InitControls();
                ConfigHelper.Default.SaveMRUFiles(MRUFiles);
            }
            finally { Busy = false; }
        }

        private void OnEditPatterns2(object sender, RoutedEventArgs e)
        {
            OnEditPatterns(null, null);
        }

        /// <summary>
        /// The chosen variable set is remembered by id. If it was deleted in the dialog, the
        /// default set is selected instead. A cancelled dialog changes nothing, unless its Apply
        /// already stored new sets.
        /// </summary>
        private void OnEditPatterns(object sender, ExecutedRoutedEventArgs e)
        {
            Log.Info("Edit vars");
            VariableSet vs = cbDiffVariables.SelectedItem as VariableSet;
            string cur = vs.Id;
            // Holds the current collection reference; the sets count as changed when
            // AllVariableSets refers to another object after the dialog.
            var sets = VariableSet.AllVariableSets;
            PatternWindow pw = new PatternWindow();
            if (pw.ShowDialog() == false && sets == VariableSet.AllVariableSets) return;
            cbDiffVariables.ItemsSource = VariableSet.AllVariableSets;
            ConfigHelper.Default.SaveVariables();
            if (VariableSet.GetVariableSet(cur) == null)
            {
                cbDiffVariables.SelectedItem = VariableSet.DefaultVariableSet;
            }
            else
            {
                cbDiffVariables.SelectedItem = VariableSet.GetVariableSet(cur);
            }
            ConfigHelper.Default.SaveMRUFiles(MRUFiles);
        }

        private void OnEditFind(object sender, ExecutedRoutedEventArgs e)
        {
            string highlightedText = null;
            // Text selected in the current-row status box is offered to the search dialog only
            // when that box has keyboard focus.
            if (Keyboard.FocusedElement == txtCurrentRowStatus && !string.IsNullOrEmpty(txtCurrentRowStatus.Selection.Text))
            {
                highlightedText = txtCurrentRowStatus.Selection.Text;
            }
            Log.Info("Edit find;selection=" + highlightedText);
            SearchWindow sw = new SearchWindow(SelectedView, highlightedText);
            sw.ShowDialog();
            PatternViewer.Model.Action action = delegate()
            {
                InitFindControls();
            }; 
            // The find menu is rebuilt through the dispatcher after the dialog closes.
            this.Dispatcher.BeginInvoke(action);

        }

        void OnWrap(object sender, ExecutedRoutedEventArgs e)
        {
            if (SelectedView.Properties.TextWrap == TextWrapping.Wrap)
            {
                SelectedView.Properties.TextWrap = TextWrapping.NoWrap;
            }
            else
            {
                SelectedView.Properties.TextWrap = TextWrapping.Wrap;
            }
        }

        /// <summary>
        /// Diff needs a selected view in each group, each with a visible current row. Each query
        /// also writes the start row indexes into the two text boxes, or clears them when diff is
        /// unavailable.
        /// </summary>
        private void OnCanDiff(object sender, CanExecuteRoutedEventArgs e)
        {
            RowModel s1 = null;
            RowModel s2 = null;
            if (SelectedView1 == null || SelectedView2 == null)
            {
                e.CanExecute = false;
            }
            else
            {
                s1 = SelectedView1.GlobalCurrentItem;
                s2 = SelectedView2.GlobalCurrentItem;
                e.CanExecute = s1 != null && s2 != null && s1.Visible && s2.Visible;
            }

            if (e.CanExecute)
            {
                txtDiffStartRow1.Text = s1.Index.ToString();
                txtDiffStartRow2.Text = s2.Index.ToString();
            }
            else
            {
                txtDiffStartRow1.Text = "";
                txtDiffStartRow2.Text = "";
            }
        }

        /// <summary>
        /// Writes every top-level row of the active view, each followed by its sub-items, one line
        /// each, replacing the file. On success the view and tab take the new path, the file length
        /// goes into FileStatus.Pos with the error flag cleared, and the MRU list is updated.
        /// Errors are logged and shown, not thrown.
        /// </summary>
        private void SaveFile(string path, bool prompt)
        {
            Log.Info("Save file:" + path + ";" + prompt);

            // The replace prompt appears only for an existing file when prompt is true, and any
            // answer but Yes cancels.
            if (File.Exists(path))
            {
                if (prompt)
                {
                    MessageBoxResult mr = MessageBox.Show(
                        this,
                        "Replace contents of file ?\r\n" + path,
                         "Save File",
                         MessageBoxButton.YesNo,
                         MessageBoxImage.Exclamation);

                    if (mr != MessageBoxResult.Yes)
                    {
                        return;
                    }
                }
            }

            try
            {
                Busy = true;
                // FileMode.Create truncates an existing file.
                using (FileStream fs = new FileStream(path, FileMode.Create))
                using (StreamWriter sw = new StreamWriter(fs))
                {
                    foreach (RowModel rm in SelectedView.DataSource)
                    {
                        sw.WriteLine(rm.Text);
                        // Only one level of sub-items is written.
                        foreach (RowModel rm2 in rm.SubItems)
                        {
                            sw.WriteLine(rm2.Text);
                        }
                    }
                }
                SelectedView.Properties.PathName = path;
                SelectedView.Properties.Title = path;
                SelectedTab.Header = path;

                FileInfo fi = new FileInfo(path);
                SelectedView.Properties.FileStatus.Pos = fi.Length;
                SelectedView.Properties.FileStatus.Error = false;
                AdjustMRU(SelectedView.Properties);
            }
            catch (Exception ex)
            {
                Log.Error("Error saving file", ex);
                MessageBox.Show(this,"Error saving file :\r\n" + ex.Message,"Error",MessageBoxButton.OK,MessageBoxImage.Hand);
            }
            finally { Busy = false; }
        }

        private void OnSaveAs(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.SaveFileDialog dlg = new SaveFileDialog();
            dlg.OverwritePrompt = false; //we have our own prompt
            bool? result = dlg.ShowDialog();
            if (result == true)
            {
                foreach (TabItem ti in Tabs)
                {
                    PatternView pv = (PatternView)ti.Content;
                    // Saving over a path open in another tab is refused; the active tab may keep
                    // its own path.
                    if (pv.Properties.PathName == dlg.FileName && pv != SelectedView)
                    {
                        MessageBox.Show(
                            this,
                           "File is already open in Pattern Viewer. Please choose another Name.\r\n" + dlg.FileName,
                           "File is open",
                           MessageBoxButton.OK,
                           MessageBoxImage.Exclamation);
                        return;
                    }
                }
                SaveFile(dlg.FileName, true);
            }
        }

        private void OnSave(object sender, ExecutedRoutedEventArgs e)
        {
            // A tab made by OnNew has no path yet, so Save falls back to Save As.
            if (SelectedView.Properties.PathName == null)
            {
                OnSaveAs(null, null);
                return;
            }
            SaveFile(SelectedView.Properties.PathName, true);
        }

        private void OnClearFileContents(object sender, ExecutedRoutedEventArgs e)
        {
            Log.Info("Clear file: " + SelectedView.Properties.Title);

            // The dialog defaults to Cancel, and only OK goes on.
            var messageBoxResult = MessageBox.Show(
                this,
                "Empty file will be saved to disk and contents will be lost.\r\n" + SelectedView.Properties.PathName,
                 "Clear File Contents",
                 MessageBoxButton.OKCancel,
                 MessageBoxImage.Exclamation,
                 MessageBoxResult.Cancel);

            if (messageBoxResult != MessageBoxResult.OK)
            {
                return;
            }

            // All rows are deleted from the view, then the empty view is saved to its path without
            // asking again.
            SelectedView.OnDeleteAllRows();
            SaveFile(SelectedView.Properties.PathName, false);
        }

        private void OnCanExecuteClearFileContents(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = SelectedView != null && !string.IsNullOrEmpty(SelectedView.Properties.PathName);
        }

        /// <summary>
        /// Enter in the quick-find box searches forward.
        /// </summary>
        private void cbQuickFindKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                OnQuickFindNext(null, null);
            }
        }

        /// <summary>
        /// Checks the quick-find input and records its text in the history. Returns false after a
        /// message when the text is empty, or when no column is chosen while searching a single
        /// column.
        /// </summary>
        bool OnQuickFind()
        {
            Find f = GetQuickFind();
            ColumnInfo ci = (ColumnInfo)cbQuickFindColumn.SelectedItem;

            if (f.Exp.Text == "")
            {
                MessageBox.Show(
                    this,
                   "Please enter Text to find",
                   "Quick Find",
                   MessageBoxButton.OK,
                   MessageBoxImage.Exclamation);
                return false;
            }

            if (!f.SearchInAllColumns && ci == null)
            {
                MessageBox.Show(
                    this,
                   "Please select a column.",
                   "Quick Find",
                   MessageBoxButton.OK,
                   MessageBoxImage.Exclamation);
                return false;
            }

            // The text is moved to or inserted at the front of the history; example: history b, a
            // and a search for a gives a, b. No length limit is applied here.
            if (quickFinds.Contains(f.Exp.Text))
            {
                if (quickFinds.IndexOf(f.Exp.Text) != 0)
                {
                    quickFinds.Move(quickFinds.IndexOf(f.Exp.Text), 0);
                }
            }
            else
            {
                quickFinds.Insert(0, f.Exp.Text);
            }

            ConfigHelper.Default.SaveQuickFinds(quickFinds);
            return true;
        }

        private void OnFindNext(object sender, ExecutedRoutedEventArgs e)
        {
            SelectedView.OnFindNext();
        }

        private void OnFindPrevious(object sender, ExecutedRoutedEventArgs e)
        {
            SelectedView.OnFindPrevious();
        }

        /// <summary>
        /// Validation builds one Find and the search builds a second, both from the same control
        /// state.
        /// </summary>
        private void OnQuickFindNext(object sender, ExecutedRoutedEventArgs e)
        {
            if (!OnQuickFind())
            {
                return;
            }

            SelectedView.OnQuickFindNext(GetQuickFind());
        }

        private void OnQuickFindPrevious(object sender, ExecutedRoutedEventArgs e)
        {
            if (!OnQuickFind())
            {
                return;
            }
            SelectedView.OnQuickFindPrevious(GetQuickFind());
        }

        /// <summary>
        /// Maps the combo's display text to Exp.ExpType; any other value, including no selection,
        /// throws.
        /// </summary>
        private Exp.ExpType GetQuickFindExpressionType()
        {
            switch ((string)cbQuickFindExpressionType.SelectedItem)
            {
                case "Normal Text": return Exp.ExpType.Text;
                case "Wild Cards": return Exp.ExpType.WildCard;
                case "Regular Expression": return Exp.ExpType.RegularExpression;
            }

            throw new Exception("Unknown ExpressionType");
        }

        /// <summary>
        /// Builds a Find from the quick-find controls; the column Id is null when no column is
        /// selected.
        /// </summary>
        Find GetQuickFind()
        {
            Find f = new Find(null);
            ColumnInfo ci = (ColumnInfo)Default.cbQuickFindColumn.SelectedItem;
            f.Exp.Text = cbQuickFindText.Text;
            f.Exp.Type = GetQuickFindExpressionType();
            f.Exp.MatchCase = chkQuickFindMatchCase.IsChecked == true;
            f.SearchInAllColumns = chkQuickFindSearchInAllColumns.IsChecked == true;
            f.ColumnId = ci == null ? null : ci.Id;
            return f;
        }

        /// <summary>
        /// Image for the selected gallery entry; index 0 gives Bookmark1.bmp.
        /// </summary>
        string SelectedBookmarkUri { get { return "/View/images/Bookmark" + (gallery.SelectedIndex + 1).ToString() + ".bmp"; } }

        /// <summary>
        /// Only buttons not in all-bookmarks mode take the new bookmark image.
        /// </summary>
        private void BookmarkGallery_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var image = VisualHelper.GetImage(SelectedBookmarkUri);
            if (btNextBookmark.SmallImage != ALL_BOOKMARKS)
            {
                SetImage(btNextBookmark, image);
            }
            if (btPreviousBookmark.SmallImage != ALL_BOOKMARKS)
            {
                SetImage(btPreviousBookmark, image);
            }
        }

        /// <summary>
        /// The button's SmallImage is its mode: the all-bookmarks resource means jump to a bookmark
        /// of any number, any other image means the selected bookmark number.
        /// </summary>
        private void OnNextBookmark(object sender, ExecutedRoutedEventArgs e)
        {
            if (btNextBookmark.SmallImage == ALL_BOOKMARKS)
            {
                SelectedView.OnBookmarkNext();
            }
            else
            {
                SelectedView.OnBookmarkNext(gallery.SelectedIndex + 1);
            }
        }
        /// <summary>
        /// Compared by reference with the buttons' images, so the checks rely on FindResource
        /// returning the same object each time.
        /// </summary>
        ImageSource ALL_BOOKMARKS { get{ return (ImageSource) this.FindResource("AllBookmarksImage");}}
        /// <summary>
        /// Switches the next button to the selected bookmark and jumps to it.
        /// </summary>
        private void NextSelectedBookmarkClicked(object sender, RoutedEventArgs e)
        {
            var image = VisualHelper.GetImage(SelectedBookmarkUri);
            SetImage(btNextBookmark, image);
            SelectedView.OnBookmarkNext(gallery.SelectedIndex + 1);
        }

        /// <summary>
        /// The all-bookmarks image is shown without a border and with its own large resource; a
        /// bookmark image gets a border and is used at both sizes.
        /// </summary>
        private void SetImage(Odyssey.Controls.Ribbon.Interfaces.IRibbonButton btn, ImageSource image)
        {
            btn.SmallImage = image;
            if (image == ALL_BOOKMARKS)
            {
                Odyssey.Controls.RibbonButton.SetImageBorderThickness(btn as DependencyObject, new Thickness(0));
                btn.LargeImage = (ImageSource)this.FindResource("AllBookmarksImageLarge");
            }
            else
            {
                Odyssey.Controls.RibbonButton.SetImageBorderThickness(btn as DependencyObject, new Thickness(1));
                btn.LargeImage = image; 
            }
        }

        /// <summary>
        /// Switches the next button to all-bookmarks mode and jumps to the next bookmark of any
        /// number.
        /// </summary>
        private void NextAnyBookmarkClicked(object sender, RoutedEventArgs e)
        {
            SetImage(btNextBookmark, ALL_BOOKMARKS);
            SelectedView.OnBookmarkNext();
        }

        private void PreviousSelectedBookmarkClicked(object sender, RoutedEventArgs e)
        {
            var image = VisualHelper.GetImage(SelectedBookmarkUri);
            SetImage(btPreviousBookmark, image);
            SelectedView.OnBookmarkPrevious(gallery.SelectedIndex + 1);
        }

        private void PreviousAnyBookmarkClicked(object sender, RoutedEventArgs e)
        {
            SetImage(btPreviousBookmark, ALL_BOOKMARKS);
            SelectedView.OnBookmarkPrevious();
        }

        private void OnPreviousBookmark(object sender, ExecutedRoutedEventArgs e)
        {
            if (btPreviousBookmark.SmallImage == ALL_BOOKMARKS)
            {
                SelectedView.OnBookmarkPrevious();
            }
            else
            {
                SelectedView.OnBookmarkPrevious(gallery.SelectedIndex + 1);
            }
        }

        /// <summary>
        /// The bookmark number comes from the menu item's Tag.
        /// </summary>
        private void SelectBookmarkClicked(object sender, RoutedEventArgs e)
        {
            SelectedView.OnSelectBookmarks(GetBookmarkIndex(sender));
        }

        private void OnSelectAllBookmarks(object sender, ExecutedRoutedEventArgs e)
        {
            SelectedView.OnSelectBookmarks();
        }

        private void OnAddBookmark(object sender, ExecutedRoutedEventArgs e)
        {
            SelectedView.OnAddBookmark(SelectedBookmark + 1);
        }

        /// <summary>
        /// Clearing is done by setting bookmark number 0.
        /// </summary>
        private void OnClearBookmark(object sender, ExecutedRoutedEventArgs e)
        {
            SelectedView.OnAddBookmark(0);
        }

        private void OnClearAllBookmarks(object sender, ExecutedRoutedEventArgs e)
        {
            SelectedView.OnClearAllBookmarks();
        }

        private void OnSelectHiddenRows(object sender, ExecutedRoutedEventArgs e)
        {
            SelectedView.OnSelectHiddenRows(null, null);
        }

        private void OnCanExecuteFind(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = SelectedView != null && SelectedView.Properties.SelectedFind != null && SelectedView.Properties.SelectedFind.HasSelectedFinds;
        }

        private void cbFinds_SelectionChanged(object sender, SelectionChangedEventArgs e) 
        {
            InitFindControls();
        }

        private void OnHasSelectedFinds(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = SelectedView != null && SelectedView.Properties.HasSelectedFinds;
        }

        /// <summary>
        /// The menu item's Tag must hold a number string; Int32.Parse throws otherwise.
        /// </summary>
        int GetBookmarkIndex(object sender)
        {
            Odyssey.Controls.RibbonMenuItem mi = sender as Odyssey.Controls.RibbonMenuItem;
            return Int32.Parse((string)mi.Tag);
        }

        /// <summary>
        /// When the command comes from a button inside a MarkerBar, that bar's find is used;
        /// otherwise the view's selected find.
        /// </summary>
        FindBase GetActiveFind(RoutedEventArgs e)
        {
            object o = e.OriginalSource;
            if (o is System.Windows.Controls.Button)
            {
                System.Windows.Controls.Button b = o as System.Windows.Controls.Button;
                var mb = VisualHelper.FindParent<MarkerBar>(b);
                if (mb != null)
                {
                    return (FindBase) mb.Markable;
                }
            }
            return SelectedView.Properties.SelectedFind;
        }

        private void OnHide(object sender, ExecutedRoutedEventArgs e)
        {
            SelectedView.OnHideRows(null, null);
        }

        private void OnSelectFindRows(object sender, ExecutedRoutedEventArgs e)
        {
            SelectedView.OnSelectFindRows(GetActiveFind(e));
        }
        private void OnHideFindRows(object sender, ExecutedRoutedEventArgs e)
        {
            SelectedView.OnHideFindRows(GetActiveFind(e));
        }

        private void OnShowFindRows(object sender, ExecutedRoutedEventArgs e)
        {
            SelectedView.OnShowFindRows(GetActiveFind(e));
        }

        private void OnDeleteFindRows(object sender, ExecutedRoutedEventArgs e)
        {
            SelectedView.OnDeleteFindRows(GetActiveFind(e));
        }
        private void OnBookmarkFindRows(object sender, RoutedEventArgs e)
        {
            SelectedView.OnBookmarkFindRows(GetActiveFind(e), GetBookmarkIndex(sender));
        }
        /// <summary>
        /// The 'not this' commands always use the selected find, not GetActiveFind.
        /// </summary>
        private void OnSelectNotThisFindRows(object sender, ExecutedRoutedEventArgs e)
        {
            SelectedView.OnSelectNotThisFindRows(SelectedView.Properties.SelectedFind); }

        private void OnHideNotThisFindRows(object sender, ExecutedRoutedEventArgs e)
        {
            SelectedView.OnHideNotThisFindRows(SelectedView.Properties.SelectedFind);
        }

        private void OnShowNotThisFindRows(object sender, ExecutedRoutedEventArgs e)
        {
            SelectedView.OnShowNotThisFindRows(SelectedView.Properties.SelectedFind);
        }

        private void OnDeleteNotThisFindRows(object sender, ExecutedRoutedEventArgs e)
        {
            SelectedView.OnDeleteNotThisFindRows(SelectedView.Properties.SelectedFind);
        }
        
        private void OnBookmarkNotThisFindRows(object sender, RoutedEventArgs e)
        {
            SelectedView.OnBookmarkNotThisFindRows(SelectedView.Properties.SelectedFind, GetBookmarkIndex(sender));
        }
        
        /// <summary>
        /// The 'any' and 'not any' commands work over all finds of the view and take no find
        /// argument.
        /// </summary>
        private void OnSelectAnyFindRows(object sender, ExecutedRoutedEventArgs e)
        {
            SelectedView.OnSelectAnyFindRows(); 
        }

        private void OnHideAnyFindRows(object sender, ExecutedRoutedEventArgs e)
        {
            SelectedView.OnHideAnyFindRows(); 
        }

        private void OnShowAnyFindRows(object sender, ExecutedRoutedEventArgs e)
        {
            SelectedView.OnShowAnyFindRows(); 
        }

        private void OnDeleteAnyFindRows(object sender, ExecutedRoutedEventArgs e)
        {
            SelectedView.OnDeleteAnyFindRows(); 
        }

        private void OnBookmarkAnyFindRows(object sender, RoutedEventArgs e)
        {
            SelectedView.OnBookmarkAnyFindRows(GetBookmarkIndex(sender)); 
        }
        private void OnSelectNotAnyFindRows(object sender, ExecutedRoutedEventArgs e)
        {
            SelectedView.OnSelectNotAnyFindRows(); 
        }

        private void OnHideNotAnyFindRows(object sender, ExecutedRoutedEventArgs e)
        {
            SelectedView.OnHideNotAnyFindRows(); 
        }

        private void OnShowNotAnyFindRows(object sender, ExecutedRoutedEventArgs e)
        {
            SelectedView.OnShowNotAnyFindRows(); 
        }

        private void OnDeleteNotAnyFindRows(object sender, ExecutedRoutedEventArgs e)
        {
            SelectedView.OnDeleteNotAnyFindRows(); 
        }

        private void OnBookmarkNotAnyFindRows(object sender, RoutedEventArgs e)
        {
            SelectedView.OnBookmarkNotAnyFindRows(GetBookmarkIndex(sender)); 
        }
        private void OnSelectCommonFindRows(object sender, ExecutedRoutedEventArgs e)
        {
            SelectedView.OnSelectCommonFindRows(); 
        }

        /// <summary>
        /// Saves preferences when the chosen skin differs from SkinManager's current id.
        /// </summary>
        private void cbSkins_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selectedSkin = (PatternViewerSkin)cbSkins.SelectedItem;
            if (selectedSkin != null && Odyssey.Controls.Classes.SkinManager.SkinId != selectedSkin.Id)
            {
                Log.Info("Skin changed:" + selectedSkin.Id);
                ConfigHelper.Default.SavePreferences(preferences);
            }
        }

        /// <summary>
        /// Opens PatternViewer.htm from the folder of the executing assembly through
        /// Util.StartProcess.
        /// </summary>
        private void OnHelp(object sender, ExecutedRoutedEventArgs e)
        {
            Log.Info("Help");
            // the executable directory name
            var exe = System.Reflection.Assembly.GetExecutingAssembly().Location;
            var folder = Path.GetDirectoryName(exe);
            string helpLoc = Path.Combine(folder, "PatternViewer.htm");
            Util.StartProcess(helpLoc); 
        }

        private void OnAbout(object sender, ExecutedRoutedEventArgs e)
        {
            Log.Info("About");
            new About().ShowDialog();

        }

        private void OnClearNotes(object sender, ExecutedRoutedEventArgs e)
        {
            Log.Info("Clear Notes");
            SelectedView.OnClearNotes();
        }

        /// <summary>
        /// Opens the status context menu to the left of the clicked button.
        /// </summary>
        private void StatusButton_Click(object sender, RoutedEventArgs e)
        {
            Log.Info("Status button clicked");
            var contextMenu = (ContextMenu)FindResource("StatusExpanderContextMenu");
            contextMenu.PlacementTarget = (Button)sender;
            contextMenu.Placement = PlacementMode.Left;
            contextMenu.IsOpen = true;
        }



        #endregion

    }
}
