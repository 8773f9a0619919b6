/*
 * Exercises RowCollection as a linked list of rows with sub rows: appending and inserting,
 * removing during a walk, forward, reverse and detail walks that may skip hidden rows, the counts
 * Refresh recomputes, and Quiet, which holds back change events. Each test builds rows through Row
 * and Rows, whose first cell names the row, and Walk reads those names back in walk order.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using PatternViewer.Model;
using Xunit;

// PropChange.Quiet is process-wide, so tests must not run side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PatternViewer.Tests
{
    public class RowSetTests
    {
        static RowModel Row(string text)
        {
            return new RowModel() { Cells = new[] { text, "" } };
        }

        static RowCollection Rows(params string[] texts)
        {
            RowCollection rc = new RowCollection();
            foreach (string t in texts)
                rc.AddItem(null, Row(t));
            return rc;
        }

        static List<string> Walk(IEnumerator<RowModel> e)
        {
            List<string> list = new List<string>();
            while (e.MoveNext())
                list.Add(e.Current.Cells[0]);
            return list;
        }

        static List<string> Walk(IEnumerable<RowModel> rows)
        {
            return Walk(rows.GetEnumerator());
        }

        [Fact]
        public void AppendKeepsOrderAndRaisesAddAtTheEnd()
        {
            RowCollection rc = Rows("a", "b");
            List<NotifyCollectionChangedEventArgs> events = new List<NotifyCollectionChangedEventArgs>();
            rc.CollectionChanged += (s, e) => events.Add(e);
            RowModel c = Row("c");
            rc.AddItem(null, c);

            Assert.Equal(new[] { "a", "b", "c" }, Walk(rc));
            Assert.Same(c, rc.Tail);
            Assert.Equal("a", rc.Head.Cells[0]);
            Assert.Equal(2, rc.IndexOf(c));
            Assert.Same(c, rc.GetItemAt(2));
            // A position past the end gives null instead of throwing.
            Assert.Null(rc.GetItemAt(3));
            Assert.Equal(NotifyCollectionChangedAction.Add, events[0].Action);
            Assert.Equal(2, events[0].NewStartingIndex);
        }

        [Fact]
        public void InsertAfterLinksTheRowAndRefusesALinkedOne()
        {
            RowCollection rc = Rows("a", "c");
            rc.InsertAfter(rc.Head, Row("b"));

            Assert.Equal(new[] { "a", "b", "c" }, Walk(rc));
            Assert.Equal(3, rc.Count);
            // Both neighbours link to the new row: removing c keeps b, and a row after the last
            // one is the new tail that appends follow.
            rc.Remove(rc.Tail);
            rc.InsertAfter(rc.Tail, Row("d"));
            rc.AddItem(null, Row("e"));
            Assert.Equal(new[] { "a", "b", "d", "e" }, Walk(rc));
            Assert.Equal("b", rc.Tail.Previous.Previous.Cells[0]);
            // The tail is already linked into the list, so it cannot be inserted again; a null
            // anchor is refused as well.
            Assert.ThrowsAny<System.Exception>(() => rc.InsertAfter(rc.Head, rc.Tail));
            Assert.ThrowsAny<System.Exception>(() => rc.InsertAfter(null, Row("x")));
        }

        [Fact]
        public void RemoveWhileIteratingGoesOnWithTheNextRow()
        {
            RowCollection rc = Rows("a", "b", "c", "d");
            IRowEnumerator e = rc.GetEnumerator(false);
            List<string> seen = new List<string>();
            while (e.MoveNext())
            {
                seen.Add(e.Current.Cells[0]);
                if (e.Current.Cells[0] == "a" || e.Current.Cells[0] == "c")
                {
                    // After Remove the current row is gone, so Current throws until MoveNext,
                    // which goes on with the row that followed the removed one.
                    e.Remove();
                    Assert.ThrowsAny<System.Exception>(() => e.Current);
                }
            }

            // Each row is still seen once, and only a and c are unlinked, which leaves b as the
            // new head.
            Assert.Equal(new[] { "a", "b", "c", "d" }, seen);
            Assert.Equal(new[] { "b", "d" }, Walk(rc));
            Assert.Equal(2, rc.Count);
            Assert.Equal("b", rc.Head.Cells[0]);
        }

        [Fact]
        public void ReverseWalkStartsAtTheStartRowAndSkipsHiddenRows()
        {
            RowCollection rc = Rows("a", "b", "c", "d");
            rc.Hide(rc.GetItemAt(1));
            List<string> all = new List<string>();
            // With false the reverse walk keeps the hidden b and runs from the tail.
            IReverseRowEnumerator r = rc.GetReverseEnumerator(false);
            while (r.MoveNext())
                all.Add(r.Current.Cells[0]);
            List<string> visible = new List<string>();
            // The walk starts at the given row, c, and includes it; with true it skips the hidden
            // b, which gives c and then a.
            r = rc.GetReverseEnumerator(rc.GetItemAt(2), true);
            while (r.MoveNext())
                visible.Add(r.Current.Cells[0]);

            Assert.Equal(new[] { "d", "c", "b", "a" }, all);
            Assert.Equal(new[] { "c", "a" }, visible);
        }

        [Fact]
        public void SubRowsFollowTheirParentInDetailWalks()
        {
            RowCollection rc = Rows("a", "c");
            RowModel a = rc.Head;
            RowModel a1 = Row("a1");
            // A non-null parent makes the row a sub row of a rather than a top-level row.
            rc.AddItem(a, a1);
            rc.AddItem(a, Row("a2"));
            rc.Hide(a1);

            Assert.Same(a, a1.Parent);
            Assert.Equal(2, a.SubItems.Count);
            // A row with no sub rows shares the single EmptyRowSet instance instead of having an
            // empty set of its own.
            Assert.Same(RowModel.EmptyRowSet, rc.Tail.SubItems);
            // Detail walks go through each row and then its sub rows; with true the hidden a1 is
            // skipped, and a walk starting at a1 goes on past a's sub rows to c.
            Assert.Equal(new[] { "a", "a1", "a2", "c" }, Walk(rc.IterateDetails(false)));
            Assert.Equal(new[] { "a", "a2", "c" }, Walk(rc.IterateDetails(true)));
            Assert.Equal(new[] { "a1", "a2", "c" }, Walk(rc.IterateDetails(a1, false)));
            Assert.True(rc.ContainsChild(a1));
            // IndexOf counts top-level rows only, so a sub row gives -1 even though the collection
            // contains it.
            Assert.Equal(-1, rc.IndexOf(a1));
        }

        [Fact]
        public void RefreshCountsSubRowsHiddenAndSelectedRows()
        {
            RowCollection rc = Rows("a", "b");
            rc.AddItem(rc.Head, Row("a1"));
            rc.Hide(rc.Tail);
            rc.Select(rc.Head);
            rc.Select(rc.Tail);
            rc.Unselect(rc.Tail);
            List<string> changed = new List<string>();
            rc.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            // Traced: two rows plus the sub row a1 make 3; b is hidden; b was selected and then
            // unselected, which leaves only a. Refresh raises one change per count, in this order.
            rc.Refresh();

            Assert.Equal(3, rc.TotalRowCount);
            Assert.Equal(1, rc.HiddenRowCount);
            Assert.Equal(1, rc.SelectedRowCount);
            Assert.True(rc.Head.Selected);
            Assert.Equal(new[] { "TotalRowCount", "HiddenRowCount", "SelectedRowCount" }, changed);

            // ClearSelection clears each row's flag as well as the SelectedItems list.
            rc.ClearSelection();
            Assert.False(rc.Head.Selected);
            Assert.Empty(rc.SelectedItems);
        }

        [Fact]
        public void QuietHoldsEventsBackAndEndsWithOneResetAndFreshCounts()
        {
            RowCollection rc = Rows("a");
            RowModel a = rc.Head;
            List<NotifyCollectionChangedAction> collection = new List<NotifyCollectionChangedAction>();
            List<string> props = new List<string>();
            rc.CollectionChanged += (s, e) => collection.Add(e.Action);
            rc.PropertyChanged += (s, e) => props.Add(e.PropertyName);
            a.PropertyChanged += (s, e) => props.Add("row." + e.PropertyName);
            try
            {
                // Quiet is reset in finally so that a failed assertion does not leave events held
                // back for later tests.
                rc.Quiet = true;
                rc.AddItem(null, Row("b"));
                rc.Remove(rc.Tail);
                rc.AddItem(null, Row("c"));
                a.Notes = "n";
                // Neither the collection nor the row raises anything while quiet.
                Assert.Empty(collection);
                Assert.Empty(props);
            }
            finally
            {
                rc.Quiet = false;
            }

            // The held-back changes end in one Reset plus fresh TotalRowCount and
            // SelectedRowCount; HiddenRowCount is not raised here.
            Assert.Equal(new[] { NotifyCollectionChangedAction.Reset }, collection);
            Assert.Equal(new[] { "TotalRowCount", "SelectedRowCount" }, props);
            // a and c remain, since b was added and then removed.
            Assert.Equal(2, rc.TotalRowCount);
            a.Notes = "m";
            // Row events come through again once Quiet is off.
            Assert.Equal("row.Notes", props[2]);
        }
    }
}
