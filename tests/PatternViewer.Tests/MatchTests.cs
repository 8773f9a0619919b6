/*
 * Runs a TextMatcher over parsed log rows and compares the per-row hashes a TextDiff builds,
 * reading its private arrays by reflection.
 */
using System.Collections;
using System.Linq;
using System.Reflection;
using PatternViewer.Helper;
using PatternViewer.Model;
using Xunit;

namespace PatternViewer.Tests
{
    // TextMatcher and the diff comparer's hashing. A Find bound to one column goes through
    // Util.CheckFindColumn, which names MessageBox (WPF) and cannot run here; so does
    // TextDiff.Compare (progress on the main window).
    public class MatchTests
    {
        [Fact]
        public void AFindInAllColumnsMatchesAnyCellIncludingTheNotes()
        {
            RowCollection ds = FileLoadTests.Parse(new[] { "2024-01-01 INFO started§checked", "2024-01-02 WARN stopped" }, FileLoadTests.DateSet());
            Find f = new Find() { SearchInAllColumns = true };
            // Upper case CHECK still finds checked, so this find ignores case.
            f.Exp.Text = "CHECK";
            TextMatcher m = new TextMatcher(f, ds.Columns);

            Assert.True(m.Match(ds.Head));
            Assert.False(m.Match(ds.Tail));
            // The second argument counts columns, not cells: column 2 is the rest of the line,
            // started, which has no match, and column 3 holds the notes, checked, matched at
            // position 0.
            Assert.Empty(m.Matches(ds.Head, 2));
            Assert.Equal(0, Assert.Single(m.Matches(ds.Head, 3)).Index);
        }

        static RowCollection Rows(params string[] texts)
        {
            RowCollection ds = new RowCollection();
            foreach (string t in texts)
                ds.AddItem(null, new RowModel() { Cells = new[] { "", t, "" } });
            ModelHelper.RefreshModel(ds);
            return ds;
        }

        static int[] Hashes(TextDiff diff, string field)
        {
            // The hash arrays are private instance fields with one entry per row, read here by
            // name.
            return (int[])typeof(TextDiff).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(diff);
        }

        [Fact]
        public void TheSelectedVariablesAreLeftOutOfTheHash()
        {
            VariableSet vars = new VariableSet();
            Variable digits = new Variable() { Selected = true };
            digits.Exp.Type = Exp.ExpType.RegularExpression;
            digits.Exp.Text = @"\d+";
            vars.Variables.Add(digits);
            RowCollection src = Rows("took 42 ms", "done");
            RowCollection dest = Rows("took 7 ms", "gone");

            TextDiff diff = new TextDiff(src, dest, vars);
            // With the selected \d+ variable the numbers 42 and 7 drop out, so the first rows hash
            // alike, while done and gone still differ.
            Assert.Equal(Hashes(diff, "hashSrc")[0], Hashes(diff, "hashDest")[0]);
            Assert.NotEqual(Hashes(diff, "hashSrc")[1], Hashes(diff, "hashDest")[1]);

            digits.Selected = false;
            // Once the variable is unselected it no longer applies, and the differing numbers make
            // the hashes differ.
            diff = new TextDiff(src, dest, vars);
            Assert.NotEqual(Hashes(diff, "hashSrc")[0], Hashes(diff, "hashDest")[0]);
        }
    }
}
