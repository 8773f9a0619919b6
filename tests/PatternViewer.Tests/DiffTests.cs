/*
 * Runs DiffEngine over row copies made by DiffHelper.GetRows and checks that DiffHelper.Align pads
 * both sides so each row faces its counterpart or an empty padding row, with one status per
 * position in each DiffResult.
 */
using System.Collections;
using System.Linq;
using DifferenceEngine;
using PatternViewer.Helper;
using PatternViewer.Model;
using PatternViewer.Tests;
using Xunit;
using S = PatternViewer.Helper.DiffResult.Status;

public class DiffTests
{
    class TextComparer : IComparer
    {
        /// <summary>
        /// Only equality of the copied text in cell 1 matters here: the result is 0 for equal and 1
        /// otherwise.
        /// </summary>
        public int Compare(object x, object y)
        {
            return ((RowModel)x).Cells[1] == ((RowModel)y).Cells[1] ? 0 : 1;
        }
    }

    static DiffRowCollection Rows(params string[] lines)
    {
        DiffRowCollection view = new DiffRowCollection();
        for (int i = 0; i < lines.Length; i++)
            view.Add(new RowModel() { Index = 10 + i, Cells = new string[] { lines[i], "" } });
        // The copies hold the source Index as text in cell 0 and the line in cell 1; the fourth
        // argument caps how many rows are copied.
        return DiffHelper.GetRows(view, null, null, 20000, false);
    }

    [Fact]
    public void AlignFacesEachRowWithItsCounterpartOrAPaddingRow()
    {
        DiffRowCollection ds1 = Rows("a", "b", "c", "d"), ds2 = Rows("n", "a", "x", "c");
        DiffEngine engine = new DiffEngine(new TextComparer());
        engine.ProcessDiff(new DiffList(ds1), new DiffList(ds2), DiffEngineLevel.SlowPerfect);
        DiffResult dr1 = new DiffResult(), dr2 = new DiffResult();

        DiffHelper.Align(engine.DiffReport(), ds1, ds2, dr1, dr2);

        // Traced: n is only on the right, so the left starts with a Dummy; a and c match; b faces
        // x as Replaced; d has no counterpart, so the right ends with a Dummy.
        Assert.Equal(new[] { S.Dummy, S.Unchanged, S.Replaced, S.Unchanged, S.Removed }, dr1);
        Assert.Equal(new[] { S.Added, S.Unchanged, S.Replaced, S.Unchanged, S.Dummy }, dr2);
        Assert.Equal(new[] { "", "a", "b", "c", "d" }, ds1.Select(r => r.Cells[1]));
        Assert.Equal(new[] { "n", "a", "x", "c", "" }, ds2.Select(r => r.Cells[1]));
        // Padding rows have an empty index cell, while Align renumbers each row's Index by its new
        // position.
        Assert.Equal(new[] { "10", "11", "12", "13", "" }, ds2.Select(r => r.Cells[0]));
        Assert.Equal(new[] { 0, 1, 2, 3, 4 }, ds1.Select(r => r.Index));
        Assert.Equal(2, DiffHelper.GetRows(ds1, null, null, 2, false).Count);

        // With a column the copy holds its data cell; it begins at the start row and leaves
        // hidden rows out unless asked for them.
        RowCollection log = FileLoadTests.Parse(new[] { "2024-01-01 A x", "2024-01-02 B y", "2024-01-03 C z" }, FileLoadTests.DateSet());
        log.Hide(log.GetItemAt(1));
        ColumnInfo level = log.Columns.Columns[1];
        Assert.Equal(new[] { "A", "C" }, DiffHelper.GetRows(log, level, null, 9, false).Select(r => r.Cells[1]));
        Assert.Equal(new[] { "B", "C" }, DiffHelper.GetRows(log, level, log.GetItemAt(1), 9, true).Select(r => r.Cells[1]));
    }
}
