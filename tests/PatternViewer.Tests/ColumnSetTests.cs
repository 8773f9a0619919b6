/*
 * Checks how a ColumnSet maps its columns onto a row's cells, how a RowModel writes its bookmark
 * and notes into its saved line, and that a set keeps its layout through an XmlSerializer round
 * trip. The shared Set() builder gives four columns, and each test checks fixed numbers against
 * them.
 */
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using PatternViewer.Model;
using Xunit;

namespace PatternViewer.Tests
{
    public class ColumnSetTests
    {
        // Date (fixed), Level (up to the first blank), the rest of the line, the notes.
        static ColumnSet Set()
        {
            ColumnSet set = new ColumnSet() { Name = "log" };
            set.Columns.Add(new ColumnInfo() { Id = "date", Title = "Date", Type = ColumnInfo.ColumnType.Fixed, Width = 10 });
            ColumnInfo level = new ColumnInfo() { Id = "level", Title = "Level", Type = ColumnInfo.ColumnType.PostRegEx };
            level.Exp.Text = " ";
            set.Columns.Add(level);
            set.Columns.Add(new ColumnInfo() { Id = ColumnInfo.DefaultId, Title = "Text" });
            set.Columns.Add(new ColumnInfo() { Id = ColumnInfo.NotesId, Title = "Notes" });
            return set;
        }

        [Fact]
        public void RowCellsFollowTheColumnLayout()
        {
            ColumnSet set = Set();
            // Four columns take six cells: the Fixed and PostRegEx columns each take a content
            // cell and a delimiter cell, while the rest-of-line column and the notes column take
            // one cell each.
            RowModel row = new RowModel() { Cells = new[] { "2024-01-01", "", "INFO", " ", "started", "my note" } };

            Assert.Equal(6, set.CellCount);
            // Traced: date takes cells 0 and 1, level takes 2 and 3, the rest of the line takes 4
            // and the notes take 5.
            Assert.Equal(new[] { 0, 2, 4, 5 }, set.Columns.Select(c => c.CellIndex));
            Assert.Equal(new[] { "2024-01-01", "INFO", "started", "my note" }, set.GetCells(row).Select(c => c.Content));
            Assert.Equal(new[] { "", " ", "", "§" }, set.GetCells(row).Select(c => c.EndingDelimiter));
            // GetCell takes a column position, not a cell position: column 1 is the level, whose
            // content sits in cell 2.
            Assert.Equal("INFO", set.GetCell(row, 1).Content);

            // Moving date behind level and then removing level leaves date, text and notes; date
            // still takes two cells, so the indexes become 0, 2, 3 and the count 4.
            set.Columns.Move(0, 1);
            set.Columns.RemoveAt(0);
            Assert.Equal(new[] { 0, 2, 3 }, set.Columns.Select(c => c.CellIndex));
            Assert.Equal(4, set.CellCount);
        }

        [Fact]
        public void SavedLineHoldsBookmarkAndNotesAfterTheSeparator()
        {
            RowModel row = new RowModel() { Cells = new[] { "abc", "", "" } };
            Assert.Equal("abc", row.Text);
            row.BookmarkIndex = 3;
            Assert.Equal("abc§3", row.Text);
            row.Notes = "note";
            Assert.Equal("abc§3note", row.Text);
            // RawText leaves out the separator, the bookmark and the notes that Text adds.
            Assert.Equal("abc", row.RawText);
        }

        [Fact]
        public void ColumnSetsReadBackFromXmlWithTheirLayout()
        {
            XmlSerializer xs = new XmlSerializer(typeof(ObservableCollection<ColumnSet>));
            StringWriter w = new StringWriter();
            xs.Serialize(w, new ObservableCollection<ColumnSet>() { Set() });
            ColumnSet set = ((ObservableCollection<ColumnSet>)xs.Deserialize(new StringReader(w.ToString())))[0];

            Assert.Equal("log", set.Name);
            Assert.Equal(new[] { "date", "level", ColumnInfo.DefaultId, ColumnInfo.NotesId }, set.Columns.Select(c => c.Id));
            Assert.Equal(new[] { 0, 2, 4, 5 }, set.Columns.Select(c => c.CellIndex));
            Assert.Equal(ColumnInfo.ColumnType.PostRegEx, set.Columns[1].Type);
            Assert.Equal(" ", set.Columns[1].Exp.Text);
            Assert.Equal(10, set.Columns[0].Width);
        }
    }
}
