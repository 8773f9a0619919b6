/*
 * IComparer implementations that order grid values. The three row comparers each put rows that
 * have a flag (bookmark, selection, sub-rows) ahead of rows without it, then order by Index.
 * BoolSortHelper orders plain bool values, and SortHelper orders string cells, either as text or,
 * when the owning view's properties ask for numbers, by parsed value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using PatternViewer.Model;
using PatternViewer.View;
using Xceed.Wpf.DataGrid;

namespace PatternViewer.Helper
{
    class BoolSortHelper : IComparer
    {
        /// <summary>
        /// Both arguments are unboxed as bool, so true sorts ahead of false and equal values
        /// compare as 0.
        /// </summary>
        public int Compare(Object x, Object y)
        {
            var left = (bool)(x);
            var right = (bool)(y);
            if (left == right)
                return 0;
            if (left)
                return -1;

            return 1;
        }
    }
    class BookmarkSortHelper : IComparer
    {
        /// <summary>
        /// A row compared with itself is 0. Two different rows never compare as 0, because equal
        /// flags fall through to the Index test.
        /// </summary>
        public int Compare(Object x, Object y)
        {
            var leftRow = (RowModel)x;
            var rightRow = (RowModel)y;

            if (leftRow == rightRow)
                return 0;
            if (leftRow.HasBookmark == rightRow.HasBookmark)
            {
                if (leftRow.Index >= rightRow.Index)
                    return 1;
                else
                    return -1;

            }
            // Only one row has a bookmark here, so the row without it goes after.
            if (!leftRow.HasBookmark)
                return 1;

            return -1;
        }
    }
    class SelectionSortHelper : IComparer
    {
        /// <summary>
        /// Same scheme as the bookmark comparer, keyed on Selected. Selected rows come first, then
        /// ascending Index.
        /// </summary>
        public int Compare(Object x, Object y)
        {
            var leftRow = (RowModel)x;
            var rightRow = (RowModel)y;

            if (leftRow == rightRow)
                return 0;
            if (leftRow.Selected == rightRow.Selected)
            {
                if (leftRow.Index >= rightRow.Index)
                    return 1;
                else
                    return -1;

            }
            if (!leftRow.Selected)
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
            var leftRow = (RowModel)x;
            var rightRow = (RowModel)y;

            var left = !(leftRow.ExpandState == ExpandState.None);
            var right = !(rightRow.ExpandState == ExpandState.None);

            if (leftRow == rightRow)
                return 0;
            if (left == right)
            {
                if (leftRow.Index >= rightRow.Index)
                    return 1;
                else
                    return -1;

            }
            if (!left)
                return 1;

            return -1;
        }
    }
    /// <summary>
    /// Holds the view so that each comparison reads the view's current ComparisonType.
    /// </summary>
    class SortHelper : IComparer
    {
        public SortHelper(PatternViewBase view)
        {
            this.view = view;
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
        /// <summary>
        /// Both values are cast to string. In Number mode each side is parsed with NumberStyles.Any
        /// and a null provider, which means the current culture. Two numbers compare by value. A
        /// lone number sorts after a non-number: "abc" against "12" returns -1. Two non-numbers,
        /// and every value in other modes, compare ordinally by UTF-16 code, so "B" sorts ahead of
        /// "a".
        /// </summary>
        public int Compare(Object x, Object y)
        {

            var left = (string)(x);
            var right = (string)(y);

            if (View.Properties.ComparisonType == ComparisonType.Number)
            {
                double leftNumber = 0, rightNumber = 0;
                bool leftIsNumber = Double.TryParse(left, NumberStyles.Any, null, out leftNumber);
                bool rightIsNumber = Double.TryParse(right, NumberStyles.Any, null, out rightNumber);
                if (leftIsNumber && rightIsNumber)
                {
                    if (leftNumber == rightNumber)
                        return 0;
                    if (leftNumber < rightNumber)
                        return -1;
                    return 1;
                }
                else if (leftIsNumber)
                {
                    return 1;
                }
                else if (rightIsNumber)
                {
                    return -1;
                }
                else
                {
                    return String.CompareOrdinal(left, right);
                }
            }
            return String.CompareOrdinal(left, right);
        }
    }
}
