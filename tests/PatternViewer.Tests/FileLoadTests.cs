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
            "2024-01-01 INFO started§ok§6first note",
            "   at Foo() 2024-01-01 12:00",
            "2024-01-02 WARN stopped§7late",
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
                // The notes start after the last separator.
                Assert.Equal(new[] { "2024-01-01 ", "", "INFO", " ", "started§ok", "first note" }, a.Cells);
                Assert.Equal("started§ok", a.DefaultCell);
                Assert.Equal(6, a.BookmarkIndex);
                Assert.Equal(ExpandState.Expanded, a.ExpandState);
                // A line that does not fit keeps its whole text in the rest-of-line cell; a date
                // later in the line does not fit a PreRegEx column, which matches only at the start.
                Assert.Equal(new[] { "", "", "", "", Lines[1], "" }, a.SubItems.Head.Cells);
                // A bookmark digit above 6 is no bookmark, but is still taken off the notes.
                Assert.Equal(0, ds.Tail.BookmarkIndex);
                Assert.Equal("late", ds.Tail.Notes);
                Assert.Equal(ExpandState.None, ds.Tail.ExpandState);
                // With IncludeDelimiter the delimiter ends the data cell instead of taking its own.
                ColumnSet joined = DateSet();
                joined.Columns[1].IncludeDelimiter = true;
                Assert.Equal(new[] { "2024-01-02 ", "", "WARN ", "", "stopped", "late" }, Parse(new[] { Lines[2] }, joined).Head.Cells);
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
            Assert.Equal(new[] { "2024-01-01 INFO started§ok", "first note" }, lines.Head.Cells);
            Assert.Equal(6, lines.Head.BookmarkIndex);
            Assert.Equal(Lines[1], lines.Head.Next.Cells[0]);

            lines.Columns = DateSet();
            RowCollection dated = new ModelHelper(lines).RefreshCells();
            Assert.Equal(2, dated.Count);
            Assert.Equal(Lines[1], dated.Head.SubItems.Head.Cells[4]);
            Assert.Same(dated.Head, dated.Head.SubItems.Head.Parent);
            Assert.Equal("INFO", dated.Head.Cells[2]);

            // A sub row that now fits starts a group, and the one after it, which still does not
            // fit, goes under it. Each sub row is numbered after its parent.
            ColumnSet firstDay = DateSet();
            firstDay.Columns[0].Exp.Text = "2024-01-01 ";
            RowCollection grouped = Parse(new[] { Lines[0], Lines[2], Lines[1] }, firstDay);
            grouped.Columns = DateSet();
            grouped = new ModelHelper(grouped).RefreshCells();
            ModelHelper.RefreshModel(grouped);
            Assert.Same(grouped.Tail, Assert.Single(grouped.Tail.SubItems).Parent);
            Assert.Equal(new[] { "0 0", "1 1", "2 2" }, grouped.IterateDetails(false).Select(r => r.Index + " " + r.DisplayIndex));

            // A Fixed column longer than the line leaves the rest of the line empty, not null.
            ColumnSet fixedSet = LineSet();
            fixedSet.Columns.Insert(0, new ColumnInfo() { Id = "date", Type = ColumnInfo.ColumnType.Fixed, Width = 40 });
            Assert.Equal(new[] { Lines[1], "", "", "" }, Parse(new[] { Lines[1] }, fixedSet).Head.Cells);
        }
    }
}
