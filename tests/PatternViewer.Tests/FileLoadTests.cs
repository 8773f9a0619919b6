using System.Collections.Generic;
using System.IO;
using System.Linq;
using PatternViewer.Helper;
using PatternViewer.Model;
using Xunit;

namespace PatternViewer.Tests
{
    // The program's file loading: FileHelper reads the lines, ModelHelper cuts them into cells and
    // rows the way View/PatternView.cs joins them (AddRows).
    public class FileLoadTests
    {
        // A date at the start, a level up to the first blank, the rest of the line, the notes.
        internal static ColumnSet DateSet()
        {
            ColumnSet set = new ColumnSet() { Name = "log" };
            ColumnInfo date = new ColumnInfo() { Id = "date", Type = ColumnInfo.ColumnType.PreRegEx };
            date.Exp.Type = Exp.ExpType.RegularExpression;
            date.Exp.Text = @"\d{4}-\d\d-\d\d ";
            ColumnInfo level = new ColumnInfo() { Id = "level", Type = ColumnInfo.ColumnType.PostRegEx };
            level.Exp.Text = " ";
            set.Columns.Add(date);
            set.Columns.Add(level);
            set.Columns.Add(new ColumnInfo() { Id = ColumnInfo.DefaultId });
            set.Columns.Add(new ColumnInfo() { Id = ColumnInfo.NotesId });
            return set;
        }

        static ColumnSet LineSet()
        {
            ColumnSet set = new ColumnSet() { Name = "line" };
            set.Columns.Add(new ColumnInfo() { Id = ColumnInfo.DefaultId });
            set.Columns.Add(new ColumnInfo() { Id = ColumnInfo.NotesId });
            return set;
        }

        // PatternView.AddRows: a line that parses starts a row, any other goes under the last one.
        internal static RowCollection Parse(IList<string> lines, ColumnSet set)
        {
            RowCollection ds = new RowCollection() { Columns = set };
            ModelHelper hlp = new ModelHelper(ds);
            RowModel top = null;
            foreach (string line in lines)
            {
                RowModel row = new RowModel();
                if (hlp.RefreshCells(row, line) || top == null)
                {
                    top = row;
                    ds.AddItem(null, row);
                }
                else
                    ds.AddItem(top, row);
            }
            ModelHelper.RefreshModel(ds);
            return ds;
        }

        static readonly string[] Lines =
        {
            "2024-01-01 INFO started§3first note",
            "   at Foo()",
            "2024-01-02 WARN stopped§8late",
        };

        [Fact]
        public void AFileIsReadFromItsPositionAndCutIntoRowsAndSubRows()
        {
            string path = Path.GetTempFileName();
            try
            {
                File.WriteAllText(path, Lines[0] + "\r\n" + Lines[1] + "\n");
                FileStatus status = new FileStatus();
                IList<string> first = new FileHelper().Load(path, status);
                File.AppendAllText(path, Lines[2] + "\n");
                IList<string> tail = new FileHelper().Load(path, status);

                Assert.Equal(Lines.Take(2), first);
                Assert.Equal(new[] { Lines[2] }, tail);
                Assert.Equal(new FileInfo(path).Length, status.Pos);
                Assert.False(status.Error);

                RowCollection ds = Parse(first.Concat(tail).ToList(), DateSet());
                Assert.Equal(2, ds.Count);
                Assert.Equal(3, ds.TotalRowCount);
                RowModel a = ds.Head;
                Assert.Equal(new[] { "2024-01-01 ", "", "INFO", " ", "started", "first note" }, a.Cells);
                Assert.Equal(3, a.BookmarkIndex);
                Assert.Equal(ExpandState.Expanded, a.ExpandState);
                // A line that does not fit keeps its whole text in the rest-of-line cell.
                Assert.Equal(new[] { "", "", "", "", "   at Foo()", "" }, a.SubItems.Head.Cells);
                // A bookmark digit above 6 is no bookmark, but is still taken off the notes.
                Assert.Equal(0, ds.Tail.BookmarkIndex);
                Assert.Equal("late", ds.Tail.Notes);
                Assert.Equal(ExpandState.None, ds.Tail.ExpandState);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void AFileThatCannotBeReadGivesNoLinesAndAnError()
        {
            FileStatus status = new FileStatus();
            IList<string> lines = new FileHelper().Load(Path.Combine(Path.GetTempPath(), "no-such-dir", "x.log"), status);
            Assert.Empty(lines);
            Assert.True(status.Error);
        }

        [Fact]
        public void PastedTextIsSplitIntoLinesAndEmptyTextIsOneLine()
        {
            Assert.Equal(new[] { "a", "b", "", "c" }, new FileHelper().Load("a\r\nb\n\rc"));
            Assert.Equal(new[] { "" }, new FileHelper().Load(""));
        }

        [Fact]
        public void AColumnChangeReParsesRowsAndMovesSubRows()
        {
            RowCollection ds = Parse(Lines, DateSet());

            ds.Columns = LineSet();
            RowCollection lines = new ModelHelper(ds).RefreshCells();
            // Every line fits a set with no columns, so the sub row becomes a row of its own.
            Assert.Equal(3, lines.Count);
            Assert.Equal(new[] { "2024-01-01 INFO started", "first note" }, lines.Head.Cells);
            Assert.Equal(3, lines.Head.BookmarkIndex);
            Assert.Equal("   at Foo()", lines.Head.Next.Cells[0]);

            lines.Columns = DateSet();
            RowCollection dated = new ModelHelper(lines).RefreshCells();
            Assert.Equal(2, dated.Count);
            Assert.Equal("   at Foo()", dated.Head.SubItems.Head.Cells[4]);
            Assert.Same(dated.Head, dated.Head.SubItems.Head.Parent);
            Assert.Equal("INFO", dated.Head.Cells[2]);

            // A Fixed column longer than the line leaves the rest of the line empty, not null.
            ColumnSet fixedSet = LineSet();
            fixedSet.Columns.Insert(0, new ColumnInfo() { Id = "date", Type = ColumnInfo.ColumnType.Fixed, Width = 40 });
            Assert.Equal(new[] { Lines[1], "", "", "" }, Parse(new[] { Lines[1] }, fixedSet).Head.Cells);
        }
    }
}
