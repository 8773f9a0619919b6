/*
 * Checks which finds a Find or a FindSet reports as selected, and which marker bar colour each one
 * shows. A Find lists itself as its own single find, while a set lists its selected finds only
 * while the set itself is selected.
 */
using System;
using PatternViewer.Model;
using Xunit;

namespace PatternViewer.Tests
{
    public class FindTests
    {
        /// <summary>
        /// A marker bar that draws nothing and whose events keep no handlers, enough to be
        /// assigned.
        /// </summary>
        class Bar : IMarkerBar
        {
            public IMarkable Markable { get { return null; } }
            public void Draw() { }
            public void DrawSelection() { }
            public event OnMarkerClicked MarkerClicked { add { } remove { } }
            public event OnMarkerHover MarkerHover { add { } remove { } }
            public void OnScroll(double top) { }
            public int GetMarkerPos(int index) { return index; }
        }

        static Find NewFind(FindSet set, string text, bool selected)
        {
            // A Find built with a set is also added to that set's Finds; with null it stands
            // alone.
            Find f = new Find(set) { Selected = selected, Background = "#FF505050", Foreground = "#FFC0C0C0" };
            f.Exp.Text = text;
            if (set != null)
                set.Finds.Add(f);
            return f;
        }

        [Fact]
        public void AFindListsItselfWhileSelected()
        {
            Find f = NewFind(null, "error", false);
            Assert.Same(f, Assert.Single(f.Finds));
            Assert.Empty(f.GetSelectedFindList());
            Assert.False(f.HasSelectedFinds);
            f.Selected = true;
            Assert.Same(f, Assert.Single(f.GetSelectedFindList()));
            Assert.True(f.HasSelectedFinds);
        }

        [Fact]
        public void ASetListsItsSelectedFindsOnlyWhileSelected()
        {
            FindSet set = new FindSet() { Name = "set" };
            Find a = NewFind(set, "a", true);
            NewFind(set, "b", false);
            // a is selected but the set is not, so nothing is listed yet.
            Assert.Empty(set.GetSelectedFindList());
            Assert.False(set.HasSelectedFinds);
            set.Selected = true;
            Assert.Same(a, Assert.Single(set.GetSelectedFindList()));
            Assert.True(set.HasSelectedFinds);
        }

        [Fact]
        public void TheMarkerBarTakesTheFindsColourAndIsSharedBySetsThatAskForIt()
        {
            FindSet set = new FindSet() { ShareMarkerbar = true };
            Find inSet = NewFind(set, "a", true);
            Find alone = NewFind(null, "b", true);
            Assert.Equal("#FF505050", ((IMarkable)alone).Background);
            // A set's own bar shows the default row background rather than a colour taken from its
            // finds.
            Assert.Equal(RowModel.DefaultBackground, ((IMarkable)set).Background);

            // With ShareMarkerbar set, a find in the set refuses a bar of its own.
            Assert.ThrowsAny<Exception>(() => inSet.MarkerBar = new Bar());
        }
    }
}
