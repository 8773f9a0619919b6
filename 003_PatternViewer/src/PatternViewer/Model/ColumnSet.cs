using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Xml.Serialization;

namespace PatternViewer.Model
{
    /// <summary>
    /// Named list of columns: the regular columns, then the default (rest of line) column, then
    /// the notes column. Each regular column fills two cells of a row (data, then delimiter), the
    /// default column one and the notes one, so a row has 2 * Columns.Count - 2 cells.
    /// </summary>
    public class ColumnSet
    {
        public const string DefaultId = "default";

        static ObservableCollection<ColumnSet> allColumnSets = new ObservableCollection<ColumnSet>();
        ObservableCollection<ColumnInfo> columns;

        public ColumnSet()
        {
            Id = System.Guid.NewGuid().ToString();
            Columns = new ObservableCollection<ColumnInfo>();
        }

        /// <summary>
        /// Static list shared process-wide, like VariableSet.AllVariableSets.
        /// </summary>
        public static ObservableCollection<ColumnSet> AllColumnSets
        {
            get { return allColumnSets; }
            set { allColumnSets = value; }
        }

        /// <summary>
        /// Returns null if no set with the default Id is in AllColumnSets.
        /// </summary>
        public static ColumnSet DefaultColumnSet
        {
            get { return GetColumnSet(DefaultId); }
        }

        public static ColumnSet GetColumnSet(string id)
        {
            foreach (ColumnSet c in AllColumnSets)
            {
                if (c.Id == id)
                    return c;
            }
            return null;
        }

        [XmlAttribute]
        public string Id { get; set; }

        [XmlAttribute]
        public string Name { get; set; }

        public bool ReadOnly { get; set; }

        /// <summary>
        /// The CellIndex of every column follows its position in this list.
        /// </summary>
        public ObservableCollection<ColumnInfo> Columns
        {
            get { return columns; }
            set
            {
                if (columns != null)
                    columns.CollectionChanged -= columns_CollectionChanged;
                columns = value;
                columns.CollectionChanged += columns_CollectionChanged;
                UpdateCellIndexes();
            }
        }

        void columns_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateCellIndexes();
        }

        void UpdateCellIndexes()
        {
            int n = columns.Count;
            for (int i = 0; i < n; i++)
                columns[i].CellIndex = i < n - 1 ? 2 * i : CellCount - 1;
        }

        public int CellCount
        {
            get { return 2 * columns.Count - 2; }
        }

        public ColumnInfo DefaultColumn
        {
            get { return columns[columns.Count - 2]; }
        }

        public ColumnInfo NotesColumn
        {
            get { return columns[columns.Count - 1]; }
        }

        /// <summary>
        /// Returns null when no column has the id.
        /// </summary>
        public ColumnInfo GetColumn(string id)
        {
            foreach (ColumnInfo c in columns)
            {
                if (c.Id == id)
                    return c;
            }
            return null;
        }

        /// <summary>
        /// The cell of column columnIndex in the row: a regular column gives its data and
        /// delimiter, the default column the rest of the line, the notes column the notes.
        /// </summary>
        public CellModel GetCell(RowModel row, int columnIndex)
        {
            int n = columns.Count;
            if (columnIndex == n - 1)
                return new CommentCellModel(row.Notes);
            if (columnIndex == n - 2)
                return new TextCellModel(row.Cells[CellCount - 2]);
            return new DelimitedCellModel(row.Cells[2 * columnIndex], row.Cells[2 * columnIndex + 1]);
        }

        public IEnumerable<CellModel> GetCells(RowModel row)
        {
            for (int i = 0; i < columns.Count; i++)
                yield return GetCell(row, i);
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
