using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using PatternViewer.Model;
using PatternViewer.View;
using Xceed.Wpf.DataGrid;

namespace PatternViewer.Helper
{
    /// <summary>
    /// Sorts true ahead of false, so ascending order lists yes values first; both arguments must be
    /// boxed bools.
    /// </summary>
    class BoolSortHelper : IComparer
    {
        public int Compare(Object x, Object y)
        {
            var sortAX = (bool)(x);
            var sortDY = (bool)(y);
            if (sortAX == sortDY)
                return 0;
            if (sortAX)
                return -1;

            return 1;
        }
    }
    /// <summary>
    /// Bookmarked rows come first; rows with the same bookmark state keep their Index order.
    /// </summary>
    class BookmarkSortHelper : IComparer
    {
        public int Compare(Object x, Object y)
        {
            var sortAX = (RowModel)x;
            var sortDY = (RowModel)y;

            if (sortAX == sortDY)
                return 0;
            if (sortAX.HasBookmark == sortDY.HasBookmark)
            {
                // Index ties return 1 rather than 0, so two distinct rows with the same Index
                // never compare as equal.
                if (sortAX.Index >= sortDY.Index)
                    return 1;
                else
                    return -1;

            }
            if (!sortAX.HasBookmark)
                return 1;

            return -1;
        }
    }
    /// <summary>
    /// Selected rows first, then by Index, with the same tie rule as the bookmark comparer.
    /// </summary>
    class SelectionSortHelper : IComparer
    {
        public int Compare(Object x, Object y)
        {
            var sortAX = (RowModel)x;
            var sortDY = (RowModel)y;

            if (sortAX == sortDY)
                return 0;
            if (sortAX.Selected == sortDY.Selected)
            {
                if (sortAX.Index >= sortDY.Index)
                    return 1;
                else
                    return -1;

            }
            if (!sortAX.Selected)
                return 1;

            return -1;
        }
    }

    /// <summary>
    /// Any ExpandState other than None counts as expanded; expanded rows sort ahead of those
    /// with no sub-rows, then by Index.
    /// </summary>
    class ExpandedSortHelper : IComparer
    {
        public int Compare(Object x, Object y)
        {
            var sortAX = (RowModel)x;
            var sortDY = (RowModel)y;

            var left = !(sortAX.ExpandState == ExpandState.None);
            var right = !(sortDY.ExpandState == ExpandState.None);

            // The same instance compares equal before any state is checked, keeping Compare(x, x)
            // at 0.
            if (sortAX == sortDY)
                return 0;
            if (left == right)
            {
                if (sortAX.Index >= sortDY.Index)
                    return 1;
                else
                    return -1;

            }
            if (!left)
                return 1;

            return -1;
        }
    }
    class SortHelper : IComparer
    {
        public SortHelper(PatternViewBase view)
        {
            this.view = view;
            // The view is stored before the check, so the field is assigned even if the check
            // rejects a null view.
            Util.NotNull(view, "Sort View", "Sort");
        }
        private PatternViewBase view;
        private PatternViewBase View
        {
            get
            {
                return view;
            }
        }
        public int Compare(Object x, Object y)
        {

            var sortAX = (string)(x);
            var sortDY = (string)(y);

            // In number mode, text that parses as a number is compared by value, e.g. "9" before
            // "10", which ordinal text order would reverse.
            if (View.Properties.ComparisonType == ComparisonType.Number)
            {
                double numberSortAX = 0, numberSortDY = 0;
                // NumberStyles.Any with a null provider uses the current culture, so separators
                // such as "1,5" are read by that culture's rules.
                bool bnA = Double.TryParse(sortAX, NumberStyles.Any, null, out numberSortAX);
                bool bnD = Double.TryParse(sortDY, NumberStyles.Any, null, out numberSortDY);
                if (bnA && bnD)
                {
                    if (numberSortAX == numberSortDY)
                        return 0;
                    if (numberSortAX < numberSortDY)
                        return -1;
                    return 1;
                }
                else if (bnA)
                {
                    // A parseable value sorts after an unparseable one, so plain text comes before
                    // numbers.
                    return 1;
                }
                else if (bnD)
                {
                    return -1;
                }
                else
                {
                    // When neither side is a number, fall back to ordinal text order, as in the
                    // non-number mode.
                    return String.CompareOrdinal(sortAX, sortDY);
                }
            }
            return String.CompareOrdinal(sortAX, sortDY);
        }
    }
}
