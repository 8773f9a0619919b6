/*
 * A row model holds one row's cell strings, its place in a linked list of rows through Next and
 * Previous, its parent and sub-items, and display state such as colours, selection, visibility,
 * details, expand state and a bookmark number. The yes-or-no state and the bookmark share a single
 * flags byte, read and written through SetFlag, GetFlag, SetBookmark and GetBookmark. Most display
 * setters raise a property-change notification only when the value changes, while Visible and
 * HasDetails change silently. The last cell holds the notes.
 */
using System;
using System.Linq;
using System.Text;

namespace PatternViewer.Model
{
    public class RowModel : PropChange
    {     
        /// <summary>
        /// One shared empty set serves as the sub-items of every row until SetSubItems replaces it.
        /// </summary>
        public static IRowSet EmptyRowSet = new EmptyRowSet();
        /// <summary>
        /// Colours are kept as ARGB hex strings; new rows start with opaque black text on opaque
        /// white.
        /// </summary>
        public static string DefaultForeground = "#FF000000";
        public static string DefaultBackground = "#FFFFFFFF";
        /// <summary>
        /// Flag bits in the flags byte. Its low three bits hold the bookmark number, so these
        /// flags start at 8.
        /// </summary>
        static readonly uint BOOKMARK_CONTEXT_MENU = 128;
        static readonly uint FONT_WEIGHT= 64;
        static readonly uint SELECTED = 32;
        static readonly uint VISIBLE = 16;
        static readonly uint DETAILS = 8;
        static readonly uint BOOKMARK = 4;
        /// <summary>
        /// Cells run in order across the row; the last cell holds the notes and the one before it
        /// holds the default cell.
        /// </summary>
        protected string[] cells;
        protected RowModel parentItem;
        int displayIndex;
        ExpandState expandState;
        byte flags;

        #region Public
        public RowModel Next {
            get; set;
        }
        public RowModel Previous {
            get; set;
        }
        public int DisplayIndex {
            get {
                return displayIndex;
            }
            set {
                displayIndex = value;
            }
        }
        public int Index {
            get {
                return idx;
            }
            set {
                if (value == idx) {
                    return;
                }
                idx = value;
                NotifyPropertyChanged("Index");
            }
        }
        public IRowSet SubItems { 
            get {
                return subItems;
            }
        }
        /// <summary>
        /// With quiet true the set is swapped without a SubItems notification.
        /// </summary>
        internal void SetSubItems(IRowSet items, bool quiet) {
            subItems = items;
            if (!quiet) {
                NotifyPropertyChanged("SubItems");
            }
        }
        public string[] Cells {
            get {
                return cells;
            }
            set {
                cells = value;
            }
        }
        public string RawText {
            get {
                StringBuilder sb = new StringBuilder();
                // Joins every cell except the last (the notes) with no separator, so cells
                // {"ab","cd","note"} give "abcd". An empty cell array gives an empty string.
                for (int i = 0; i < cells.Length - 1; ++i) {
                    sb.Append(cells[i]);
                }
                return sb.ToString();
            }
        }      
        public string Text {
            get {
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < cells.Length - 1; ++i) {
                    sb.Append(cells[i]);
                }
                // The suffix appears when there are notes or a bookmark: cells {"ab","cd","note"}
                // with bookmark 2 give "abcd", the notes separator, "2", then "note". With no
                // notes and bookmark 0 the result equals RawText. This needs at least one cell.
                if (!String.IsNullOrEmpty(cells[cells.Length - 1]) || BookmarkIndex != 0 ) {
                    sb.Append(ColumnInfo.NOTES_SEPERATOR);
                    sb.Append(BookmarkIndex);
                    sb.Append(cells[cells.Length - 1]);                   
                } 
                return sb.ToString();
            }
        }
        public string Notes {
            get {
                // Needs at least one cell; the setter always notifies, even when the value is
                // unchanged.
                return cells[cells.Length - 1];
            }
            set {
                cells[cells.Length - 1] = value;
                NotifyPropertyChanged("Notes");
            }
        }
        public string DefaultCell {
            get {
                // The default (rest of line) cell comes just before the notes cell.
                return cells[cells.Length - 2];
            }
            set {
                cells[cells.Length - 2] = value;
            }
        }
        public RowModel Parent {          
            get {
                return parentItem;
            }
            internal set {
                parentItem = value;
            }
        }
        /// <summary>
        /// mask is narrowed to a byte, so only the low eight bits of each constant apply; clearing
        /// SELECTED (32) ands the flags with 0xDF.
        /// </summary>
        void SetFlag(uint mask, bool value) {
            if (value) {
                flags |= (byte)mask;
            } else {
                flags &= (byte)~mask;
            }
        }
        bool GetFlag(uint mask) {
            // The byte widens to uint for the test; any nonzero result means the bit is set.
            return (flags & mask) != 0;
        }
        void SetBookmark(int value) {
            // 0xF8 keeps the five flag bits and clears the bookmark bits before the number goes
            // in: flags 0x30 with value 3 give 0x33. Numbers 1 to 7 fit in three bits, and 0 means
            // no bookmark.
            flags = (byte)((flags & 0xF8) | value);
        }
        int GetBookmark() {
            // Masks out the flag bits, leaving the number held in bits 0 to 2.
            return (flags & 0x7);
        }
        /// <summary>
        /// A set bit maps to italic and a clear bit to normal; SetFontStyle stores only whether the
        /// style is italic.
        /// </summary>
        System.Windows.FontStyle GetFontStyle(uint mask) { 
            if (GetFlag(mask)) {
                return System.Windows.FontStyles.Italic;     
            } else {                           
                return System.Windows.FontStyles.Normal;
            }                
        }
        
        void SetFontStyle(uint mask, System.Windows.FontStyle value) {
            SetFlag(mask, value == System.Windows.FontStyles.Italic);           
        }
        /// <summary>
        /// Weight uses the same scheme: a set bit means bold, a clear bit means normal, and any
        /// weight other than bold clears the bit.
        /// </summary>
        System.Windows.FontWeight GetFontWeight(uint mask ) { 
           
            if (GetFlag(mask)) {
                return System.Windows.FontWeights.Bold;
            } else {
                return System.Windows.FontWeights.Normal;
            }
        }
        void SetFontWeight(uint mask, System.Windows.FontWeight value ) {
            SetFlag(mask, value == System.Windows.FontWeights.Bold);
        }
        public bool Selected {
            get {
                return GetFlag(SELECTED );
            }
            internal set {
                // The setter is internal to this assembly; an unchanged value returns early
                // without a notification.
                if(value == GetFlag(SELECTED)){
                    return;
                }
                SetFlag(SELECTED, value);
                NotifyPropertyChanged("Selected");
            }
        }   
        public bool HasBookmarkContextMenu {
            get {
                return GetFlag(BOOKMARK_CONTEXT_MENU);
            }
            set {
                if (value == GetFlag(BOOKMARK_CONTEXT_MENU)) {
                    return;
                }
                SetFlag(BOOKMARK_CONTEXT_MENU, value);
                NotifyPropertyChanged("HasBookmarkContextMenu");
            }
        }
        public ExpandState ExpandState {
            get {
                return expandState;
            }
            set {
                if (value == expandState) {
                    return;
                }
                expandState = value;
                NotifyPropertyChanged("ExpandState");
            }
        }
        public int BookmarkIndex {
            get {
                return GetBookmark();
            }
            set {               
                if (value == GetBookmark()) {
                    return;
                }
                // Changing the number also changes HasBookmark, which is derived from it, so both
                // notifications are raised.
                SetBookmark(value);
                NotifyPropertyChanged("BookmarkIndex");
                NotifyPropertyChanged("HasBookmark");
            }
        }
        public bool HasBookmark {
            get {
                return BookmarkIndex != 0;
            }
        }
        [System.Xml.Serialization.XmlAttribute]
        public string Background {
            get {
                return background;
            }
            set {
                // string == compares by value here, so setting the same colour text again raises
                // nothing.
                if (background == value) {
                    return;
                }
                background = value;
                NotifyPropertyChanged("Background");
            }
        }
        [System.Xml.Serialization.XmlAttribute]
        public string Foreground {
            get {
                return foreground;
            }
            set {
                if (foreground == value) {
                    return;
                }
                foreground = value;
                NotifyPropertyChanged("Foreground");
            }
        }
        public bool Visible {
            get {
                return GetFlag(VISIBLE);
            }
            internal set {
                if (GetFlag(VISIBLE) == value) {
                    return;
                }
                SetFlag(VISIBLE, value);
            }
        }
        public bool HasDetails {
            get {
                return GetFlag(DETAILS);
            }
            set {
                if (GetFlag(DETAILS) == value) {
                    return;
                }
                SetFlag(DETAILS, value);
            }
        }
        #endregion Public

        /// <summary>
        /// Index starts at -1, so the first assignment of any real index differs from it and
        /// notifies.
        /// </summary>
        int idx = -1;
        protected IRowSet subItems = EmptyRowSet;
        string foreground = DefaultForeground;
        string background = DefaultBackground;

        public RowModel() :this(null) {
        }
        public RowModel(RowModel parentItem) {
            this.parentItem = parentItem;
            // flags starts at zero, so this makes every new row visible, unselected and without a
            // bookmark.
            Visible = true;
        }
        public override string ToString() {
            // A row prints as its index, or -1 if none was set.
            return Index.ToString();
        }
    }    
}
