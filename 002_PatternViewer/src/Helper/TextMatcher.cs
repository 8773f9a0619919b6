/*
 * Applies one Find's regular expression to rows, either to the single column named by its ColumnId
 * or to every cell. The constructor resolves that column once. Match tells whether a row matches,
 * and Matches returns the hits in one cell for highlighting.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using PatternViewer.Model;

namespace PatternViewer.Helper
{
    public class TextMatcher
    {
        Find f;
        Regex regEx;
        ColumnInfo col;
        ColumnSet cols;
        int colIndex;

        public TextMatcher(Find f, ColumnSet cols)
        {
            this.f = f;
            this.cols = cols;
            // With adjust true, CheckFindColumn may switch the Find to all columns when its column
            // is missing, so SearchInAllColumns is read again below instead of reusing this test.
            if (!f.SearchInAllColumns)
            {
                Util.CheckFindColumn(f, cols, true);
            }
            if (!f.SearchInAllColumns)
            {
                ColumnInfo ci = cols.GetColumn(f.ColumnId);
                // Position within cols.Columns, later passed to GetCell; it stays 0 when all
                // columns are searched.
                colIndex = cols.Columns.IndexOf(ci);
            }
            regEx = f.Exp.RegEx;
        }

        public bool Match(RowModel row)
        {
            if (!f.SearchInAllColumns)
            {
                CellModel cm = cols.GetCell(row, colIndex);
                return regEx.IsMatch(cm.Content);
            }
            else
            {
                // Returns true at the first cell whose content matches.
                foreach (CellModel cm in cols.GetCells(row))
                {
                    if (regEx.IsMatch(cm.Content))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public IList<Match> Matches(RowModel model, int cIndex)
        {
            // A single-column Find yields no hits for other columns, so highlighting skips them.
            if (!f.SearchInAllColumns && colIndex != cIndex)
            {
                return new List<Match>();
            }

            CellModel cm = cols.GetCell(model, cIndex);
            MatchCollection regexMatches = regEx.Matches(cm.Content);
            List<Match> matches = new List<Match>();
            foreach (Match match in regexMatches)
            {
                matches.Add(match);
            }
            return matches;
        }
    }
}
