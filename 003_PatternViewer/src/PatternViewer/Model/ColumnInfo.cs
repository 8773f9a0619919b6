using System.Xml.Serialization;

namespace PatternViewer.Model
{
    /// <summary>
    /// How one column is cut from a line (saved in Columns.xml). Fixed takes Width characters,
    /// PreRegEx a match of Exp at the start, PostRegEx the text before a match of Exp.
    /// </summary>
    public class ColumnInfo
    {
        public enum ColumnType
        {
            Fixed,
            PreRegEx,
            PostRegEx
        }

        /// <summary>
        /// Ids of the grid columns that every set has; they key the saved column widths.
        /// </summary>
        public const string IndexId = "Index";
        public const string NotesId = "Notes";
        public const string DefaultId = "Default";

        /// <summary>
        /// Starts the bookmark digit and notes at the end of a saved line.
        /// </summary>
        public const char NOTES_SEPERATOR = '§';

        static readonly ColumnInfo defaultColumn = new ColumnInfo() { Id = DefaultId, Title = "Text" };
        static readonly ColumnInfo notes = new ColumnInfo() { Id = NotesId, Title = "Notes" };

        /// <summary>
        /// Template of the rest-of-line column; clone it before use.
        /// </summary>
        public static ColumnInfo DefaultColumn
        {
            get { return defaultColumn; }
        }

        /// <summary>
        /// Template of the notes column; clone it before use.
        /// </summary>
        public static ColumnInfo Notes
        {
            get { return notes; }
        }

        public ColumnInfo()
        {
            Id = System.Guid.NewGuid().ToString();
            Exp = new Exp();
        }

        [XmlAttribute]
        public string Id { get; set; }

        [XmlAttribute]
        public string Title { get; set; }

        public ColumnType Type { get; set; }

        /// <summary>
        /// Characters taken by a Fixed column.
        /// </summary>
        public int Width { get; set; }

        public Exp Exp { get; set; }

        /// <summary>
        /// PostRegEx: the match goes into the data cell instead of the delimiter cell.
        /// </summary>
        public bool IncludeDelimiter { get; set; }

        /// <summary>
        /// Index into RowModel.Cells; kept by the owning ColumnSet.
        /// </summary>
        public int CellIndex { get; set; }

        public override string ToString()
        {
            return Title;
        }
    }
}
