/*
 * Holds the application's routed commands as one shared set of static RoutedCommand objects that
 * menus, buttons and command bindings can point to, and gives a few of them default keyboard
 * shortcuts. The static constructor first creates every instance and only then attaches key
 * gestures, so all fields are filled before any code reads one. WPF matches a CommandBinding to
 * its command by object reference, so each field has to keep the same instance for the life of the
 * app.
 */
using System.Windows.Input;

namespace PatternViewer.View
{
    public static class AppCommands
    {
        /// <summary>
        /// The fields are public and not readonly, so assigning a new RoutedCommand to one after
        /// bindings are made would leave those bindings tied to the old object and they would stop
        /// reacting to the new one.
        /// </summary>
        public static RoutedCommand Help;
        public static RoutedCommand About;
        public static RoutedCommand Open;
        public static RoutedCommand New;
        public static RoutedCommand Save;
        public static RoutedCommand SaveAs;
        public static RoutedCommand Delete;
        public static RoutedCommand ClearFileContents;
        public static RoutedCommand RefreshFile;
        public static RoutedCommand Insert;
        public static RoutedCommand Diff;
        public static RoutedCommand EditColumns;
        public static RoutedCommand EditPatterns;
        public static RoutedCommand HorizontalTabGroup;
        public static RoutedCommand VerticalTabGroup;
        public static RoutedCommand MoveTab;
        public static RoutedCommand ScrollLock;
        public static RoutedCommand Hide;
        public static RoutedCommand ShowAllRows;
        public static RoutedCommand InvertSelection;
        public static RoutedCommand SelectHiddenRows;
        public static RoutedCommand Level1;
        public static RoutedCommand Level2;
        public static RoutedCommand ShowDetailHeaders;
        public static RoutedCommand Bold;
        public static RoutedCommand Italic;
        public static RoutedCommand Tail;
        public static RoutedCommand SelectAll;
        /// <summary>
        /// No gesture is added for these navigation commands at the end of the constructor; only
        /// the eleven commands given gestures there get keyboard shortcuts from this class, and the
        /// rest fire only when a source such as a menu item or an input binding names them.
        /// </summary>
        public static RoutedCommand PageUp;
        public static RoutedCommand PageDown;
        public static RoutedCommand Up;
        public static RoutedCommand Down;
        public static RoutedCommand CtlHome;
        public static RoutedCommand CtlEnd;
        public static RoutedCommand ClearNotes;
        public static RoutedCommand QuickFindNext;
        public static RoutedCommand QuickFindPrevious;
        public static RoutedCommand Find;
        public static RoutedCommand FindNext;
        public static RoutedCommand FindPrevious;
        public static RoutedCommand AddBookmark;
        public static RoutedCommand ClearBookmark;
        public static RoutedCommand NextBookmark;
        public static RoutedCommand PreviousBookmark;
        public static RoutedCommand ClearAllBookmarks;
        public static RoutedCommand SelectAllBookmarks;
        /// <summary>
        /// From here down the fields come in families that repeat the verbs Select, Hide, Show,
        /// Delete and Bookmark over one find-rows suffix each; the family ending in 2 has four
        /// members, Select, Hide, Show and Delete.
        /// </summary>
        public static RoutedCommand RegExEscape;
        public static RoutedCommand SelectFindRows;
        public static RoutedCommand HideFindRows;
        public static RoutedCommand ShowFindRows;
        public static RoutedCommand DeleteFindRows;
        public static RoutedCommand BookmarkFindRows;
        public static RoutedCommand SelectFindRows2;
        public static RoutedCommand HideFindRows2;
        public static RoutedCommand ShowFindRows2;
        public static RoutedCommand DeleteFindRows2;
        public static RoutedCommand SelectNotThisFindRows;
        public static RoutedCommand HideNotThisFindRows;
        public static RoutedCommand ShowNotThisFindRows;
        public static RoutedCommand DeleteNotThisFindRows;
        public static RoutedCommand BookmarkNotThisFindRows;
        public static RoutedCommand SelectAnyFindRows;
        public static RoutedCommand HideAnyFindRows;
        public static RoutedCommand ShowAnyFindRows;
        public static RoutedCommand DeleteAnyFindRows;
        public static RoutedCommand BookmarkAnyFindRows;
        public static RoutedCommand SelectNotAnyFindRows;
        public static RoutedCommand HideNotAnyFindRows;
        public static RoutedCommand ShowNotAnyFindRows;
        public static RoutedCommand DeleteNotAnyFindRows;
        public static RoutedCommand BookmarkNotAnyFindRows;
        public static RoutedCommand SelectCommonFindRows;
        public static RoutedCommand CopyDiffRows;
        public static RoutedCommand CopyWithFormating;

        /// <summary>
        /// Runs once, before the first read of any field; because the fields are set here rather
        /// than in field initializers, the runtime runs it right at that first access. Each
        /// RoutedCommand is made without a name or owner type, so commands are told apart only by
        /// instance.
        /// </summary>
        static AppCommands()
        {
            Help = new RoutedCommand();
            About = new RoutedCommand();
            Open = new RoutedCommand();
            New = new RoutedCommand();
            Save = new RoutedCommand();
            SaveAs = new RoutedCommand();
            Delete = new RoutedCommand();
            ClearFileContents = new RoutedCommand();
            RefreshFile = new RoutedCommand();
            Insert = new RoutedCommand();
            Diff = new RoutedCommand();
            EditColumns = new RoutedCommand();
            EditPatterns = new RoutedCommand();
            HorizontalTabGroup = new RoutedCommand();
            VerticalTabGroup = new RoutedCommand();
            MoveTab = new RoutedCommand();
            ScrollLock = new RoutedCommand();
            Hide = new RoutedCommand();
            ShowAllRows = new RoutedCommand();
            InvertSelection = new RoutedCommand();
            SelectHiddenRows = new RoutedCommand();
            Level1 = new RoutedCommand();
            Level2 = new RoutedCommand();
            ShowDetailHeaders = new RoutedCommand();
            Bold = new RoutedCommand();
            Italic = new RoutedCommand();
            Tail = new RoutedCommand();
            SelectAll = new RoutedCommand();
            PageUp = new RoutedCommand();
            PageDown = new RoutedCommand();
            Up = new RoutedCommand();
            Down = new RoutedCommand();
            CtlHome = new RoutedCommand();
            CtlEnd = new RoutedCommand();
            ClearNotes = new RoutedCommand();
            QuickFindNext = new RoutedCommand();
            QuickFindPrevious = new RoutedCommand();
            Find = new RoutedCommand();
            FindNext = new RoutedCommand();
            FindPrevious = new RoutedCommand();
            AddBookmark = new RoutedCommand();
            ClearBookmark = new RoutedCommand();
            NextBookmark = new RoutedCommand();
            PreviousBookmark = new RoutedCommand();
            ClearAllBookmarks = new RoutedCommand();
            SelectAllBookmarks = new RoutedCommand();

            // None of these assignments reads another field, so their order among themselves does
            // not matter.
            RegExEscape = new RoutedCommand();
            SelectFindRows = new RoutedCommand();
            HideFindRows = new RoutedCommand();
            ShowFindRows = new RoutedCommand();
            DeleteFindRows = new RoutedCommand();
            BookmarkFindRows = new RoutedCommand();
            SelectFindRows2 = new RoutedCommand();
            HideFindRows2 = new RoutedCommand();
            ShowFindRows2 = new RoutedCommand();
            DeleteFindRows2 = new RoutedCommand();
            SelectNotThisFindRows = new RoutedCommand();
            HideNotThisFindRows = new RoutedCommand();
            ShowNotThisFindRows = new RoutedCommand();
            DeleteNotThisFindRows = new RoutedCommand();
            BookmarkNotThisFindRows = new RoutedCommand();
            SelectAnyFindRows = new RoutedCommand();
            HideAnyFindRows = new RoutedCommand();
            ShowAnyFindRows = new RoutedCommand();
            DeleteAnyFindRows = new RoutedCommand();
            BookmarkAnyFindRows = new RoutedCommand();
            SelectNotAnyFindRows = new RoutedCommand();
            HideNotAnyFindRows = new RoutedCommand();
            ShowNotAnyFindRows = new RoutedCommand();
            DeleteNotAnyFindRows = new RoutedCommand();
            BookmarkNotAnyFindRows = new RoutedCommand();
            SelectCommonFindRows = new RoutedCommand();
            CopyDiffRows = new RoutedCommand();
            CopyWithFormating = new RoutedCommand();

            // Gestures are attached only after every instance exists, since reading InputGestures
            // on a field still null would throw NullReferenceException. Through WPF's command
            // routing a gesture raises its command when the key is pressed while focus sits in an
            // element whose route holds a CommandBinding for that command.
            Delete.InputGestures.Add(new KeyGesture(Key.Delete));
            // WPF's KeyGesture rejects letter keys with no modifier, which is why A, F, B, N and P
            // here all carry Ctrl or Alt, while Delete and the function keys below are accepted
            // with ModifierKeys.None.
            SelectAll.InputGestures.Add(new KeyGesture(Key.A, ModifierKeys.Control));
            Find.InputGestures.Add(new KeyGesture(Key.F, ModifierKeys.Control));
            // F3 and F4 pair FindNext with FindPrevious, and F6 and F7 give the same pairing to
            // the quick-find commands, so the two searches keep separate keys.
            FindNext.InputGestures.Add(new KeyGesture(Key.F3, ModifierKeys.None));
            FindPrevious.InputGestures.Add(new KeyGesture(Key.F4, ModifierKeys.None));
            QuickFindNext.InputGestures.Add(new KeyGesture(Key.F6, ModifierKeys.None));
            QuickFindPrevious.InputGestures.Add(new KeyGesture(Key.F7, ModifierKeys.None));
            // B serves two commands told apart only by modifier, Ctrl+B for AddBookmark and Alt+B
            // for ClearBookmark; giving both the same modifier would leave one gesture shadowing
            // the other.
            AddBookmark.InputGestures.Add(new KeyGesture(Key.B, ModifierKeys.Control));
            ClearBookmark.InputGestures.Add(new KeyGesture(Key.B, ModifierKeys.Alt));
            NextBookmark.InputGestures.Add(new KeyGesture(Key.N, ModifierKeys.Control));
            PreviousBookmark.InputGestures.Add(new KeyGesture(Key.P, ModifierKeys.Control));
        }
    }
}
