/*
 * Exercises SelectionHelper on a four-row RowCollection in which b1 is nested under b. The tests
 * cover adding to and replacing the selection, deselecting, inverting, selecting all, and showing
 * or hiding rows through the selection. xUnit builds a new instance per test, so each test starts
 * from the constructor's unselected, fully visible rows. Selected() turns the selection into the
 * comma-joined first cells in collection order, so assertions compare plain strings.
 */
using System.Collections.Generic;
using System.Linq;
using PatternViewer.Helper;
using PatternViewer.Model;
using Xunit;

namespace PatternViewer.Tests
{
    // SelectionHelper. FindHelper's selections (select, any, not any, common) cannot run here:
    // FindHelper is a DispatcherObject, a WPF type that does not load on .NET.
    public class SelectionTests
    {
        SelectionHelper sh = new SelectionHelper();
        RowCollection ds;
        RowModel a, b, b1, c;

        public SelectionTests()
        {
            ds = new RowCollection();
            a = Row("a");
            b = Row("b");
            b1 = Row("b1");
            c = Row("c");
            ds.AddItem(null, a);
            ds.AddItem(null, b);
            // Passing b as the parent nests b1 under it. The rows then come back in the order a,
            // b, b1, c, which every expected string relies on.
            ds.AddItem(b, b1);
            ds.AddItem(null, c);
            ds.Refresh();
        }

        static RowModel Row(string text)
        {
            return new RowModel() { Cells = new[] { text, "" } };
        }

        string Selected()
        {
            // Yields an empty string when nothing is selected.
            return string.Join(",", ds.IterateDetails(false).Where(r => r.Selected).Select(r => r.Cells[0]));
        }

        [Fact]
        public void SelectingAddsOrReplacesAndPublishesTheCount()
        {
            List<string> changed = new List<string>();
            ds.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            sh.SelectItem(a, ds, false);
            sh.SelectItems(new[] { b1, c }, ds);
            Assert.Equal("a,b1,c", Selected());
            Assert.Equal(3, ds.SelectedRowCount);
            Assert.Contains("SelectedRowCount", changed);

            sh.DeselectItem(c, ds);
            Assert.Equal("a,b1", Selected());
            // With true the call replaces the selection, unlike the false call above, which added
            // to it.
            sh.SelectItem(b, ds, true);
            Assert.Equal("b", Selected());
            Assert.Same(b, Assert.Single(ds.SelectedItems));
        }

        [Fact]
        public void InvertSwapsEveryRowHiddenOnesIncluded()
        {
            ds.Hide(c);
            sh.SelectItems(new[] { a, b1 }, ds);
            sh.InvertSelection(ds);
            Assert.Equal("b,c", Selected());
            Assert.Equal(2, ds.SelectedRowCount);

            sh.ClearSelection(ds);
            // c is still hidden here, so select all leaves it out, while the inversion above did
            // select it.
            sh.SelectAll(ds);
            Assert.Equal("a,b,b1", Selected());
        }

        [Fact]
        public void HiddenRowsAreShownAndSelected()
        {
            ds.Hide(b1);
            ds.Hide(c);
            sh.SelectItem(a, ds, false);
            // The earlier selection of a is dropped: only the formerly hidden rows end up
            // selected, and they become visible.
            sh.SelectHiddenRows(ds);
            Assert.Equal("b1,c", Selected());
            Assert.True(b1.Visible && c.Visible);
            Assert.Equal(0, ds.HiddenRowCount);
        }

        [Fact]
        public void SelectedRowsAreHiddenAndShown()
        {
            sh.SelectItems(new[] { b, c }, ds);
            sh.HideSelectedRows(ds);
            Assert.False(b.Visible || c.Visible);
            // Only b and c count as hidden, although b1 is nested under b.
            Assert.Equal(2, ds.HiddenRowCount);
            Assert.Equal("", Selected());

            sh.SelectItems(new[] { b }, ds);
            // Only b is selected, so c stays hidden and the count falls to 1.
            sh.ShowSelectedRows(ds);
            Assert.True(b.Visible);
            Assert.False(c.Visible);
            Assert.Equal(1, ds.HiddenRowCount);
            Assert.Equal("b", Selected());
        }
    }
}
