/*
 * Compares two row collections with the DifferenceEngine library, which calls an IComparer and
 * treats a result of 0 as equal rows. TextDiff1 calls rows equal when their text splits into the
 * same number of tokens with the same first token. TextDiff hashes each row's second cell once,
 * after removing the selected variables' regex matches, then compares hashes and reports progress.
 * DiffList gives the engine indexed access to an IRowCollection, and each Match method runs the
 * diff and returns the engine's report.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DifferenceEngine;
using PatternViewer.Model;
using System.Windows.Controls;
using Xceed.Wpf.DataGrid;
using PatternViewer.View;
using System.Text.RegularExpressions;

namespace PatternViewer.Helper
{
    /// <summary>
    /// Comparer that matches rows by the token shape of their Text, as decided by MatchPattern.
    /// </summary>
    public class TextDiff1 : IComparer
    {
        IRowCollection src;
        IRowCollection dest;

        static string[] delim = new string[] { " ", ".", "=", ",", "\"", "'", "-", "_", "<", ">", "{", "}", "[", "]", ":", ";", "?", "/", "#", "@", "&", "%", "+", "\\", "!", "^" };
        static char[] delimChars = null;
        /// <summary>
        /// Joins the one-character delimiter strings into delimChars, which Split passes to
        /// IndexOfAny.
        /// </summary>
        static TextDiff1()
        {
            string s = "";
            foreach (string d in delim)
            {
                s += d;
            }
            delimChars = s.ToCharArray();
        }


        public TextDiff1(IRowCollection src, IRowCollection dest)
        {
            this.src = src;
            this.dest = dest;
        }

        public bool ExactMatch(string s1, string s2)
        {
            return string.Equals(s1, s2);
        }

        Regex RxNumber = new Regex(@"^-?\d+(\.\d+)?$");
        Regex RxHex = new Regex(@"^([1234567890abcdefABCDEF]+)$");

        /// <summary>
        /// Moves one token and its delimiter into factors and returns the remaining text, or null
        /// when none is left. Example: "a=b" adds "a" and "=" and returns "b"; "b" is then added
        /// whole. "a=" adds "a" and "=" and returns null, and a leading delimiter adds an empty
        /// token first.
        /// </summary>
        string Split(IList<string> factors, string s)
        {
            int pos = s.IndexOfAny(delimChars);
            if (pos == -1)
            {
                factors.Add(s);
                return null;
            }
            string factor = s.Substring(0, pos);
            string delim = new string(s[pos], 1);
            string rest = null;
            if (s.Length > pos + 1)
            {
                rest = s.Substring(pos + 1);
            }
            factors.Add(factor);
            factors.Add(delim);
            return rest;
        }

        public bool IsNumber(string s)
        {
            return RxNumber.IsMatch(s);
        }

        public bool IsHex(string s)
        {
            return RxHex.IsMatch(s);
        }

        /// <summary>
        /// Rows match when both strings give the same token count and the same first token.
        /// Example: "id=5;" and "id=7;" each give "id", "=", the digit, ";" and match; "ip=5;"
        /// fails on the first token.
        /// </summary>
        public bool MatchPattern(string s1, string s2)
        {
            IList<string> factors1 = new List<string>();
            IList<string> factors2 = new List<string>();
            string rest1 = s1;
            string rest2 = s2;
            while (rest1 != null)
            {
                rest1 = Split(factors1, rest1);
            }

            while (rest2 != null)
            {
                rest2 = Split(factors2, rest2);
            }

            if (factors1.Count != factors2.Count)
            {
                return false;
            }

            if (factors1.Count > 0)
            {
                if (factors1[0] != factors2[0])
                {
                    return false;
                }
            }
            return true;
        }


        public bool Match(string s1, string s2)
        {
            return MatchPattern(s1, s2);
        }

        public ArrayList Match()
        {
            DiffEngine diff = new DiffEngine(this);
            diff.ProcessDiff(new DiffList(src), new DiffList(dest), DiffEngineLevel.SlowPerfect);
            return diff.DiffReport();
        }

        #region IComparer Members

        /// <summary>
        /// Returns 0 when MatchPattern accepts the two rows' Text and 1 otherwise, so only equality
        /// matters to the engine.
        /// </summary>
        public int Compare(object x, object y)
        {
            RowModel s1 = x as RowModel;
            RowModel s2 = y as RowModel;

            return this.Match(s1.Text, s2.Text) ? 0 : 1;
        }

        #endregion

    }


    public class TextDiff : IComparer
    {
        IRowCollection src;
        IRowCollection dest;
        VariableSet vars;
        /// <summary>
        /// Product of both row counts, kept as a long because, for example, 100,000 × 100,000 =
        /// 10,000,000,000 exceeds int; it is the denominator of the progress percentage.
        /// </summary>
        long worstCount;
        long comparisons;
        int[] hashSrc;
        int[] hashDest;

        /// <summary>
        /// Builds one hash per row, indexed by rm.Index, so indices must lie within 0..Count-1.
        /// Removals add up over the selected variables. Example: with a selected variable matching
        /// \d+, "user 42 in" and "user 17 in" both become "user  in" and hash alike.
        /// </summary>
        static int[] GetHash(IRowCollection col, VariableSet vs)
        {
            int[] hash = new int[col.Count];
            foreach (RowModel rm in col)
            {
                string s = rm.Cells[1];
                foreach (Variable v in vs.Variables)
                {
                    if (v.Selected)
                    {
                        s = v.Exp.RegEx.Replace(s, "");
                        hash[rm.Index] = s.GetHashCode();
                    }
                }
                hash[rm.Index] = s.GetHashCode();
            }
            return hash;
        }

        public TextDiff(IRowCollection src, IRowCollection dest, VariableSet set)
        {
            this.src = src;
            this.dest = dest;
            this.vars = set;
            worstCount = (long)src.Count * dest.Count;
            hashSrc = GetHash(src, set);
            hashDest = GetHash(dest, set);
        }

        public ArrayList Match()
        {
            DiffEngine diff = new DiffEngine(this);
            diff.ProcessDiff(new DiffList(src), new DiffList(dest), DiffEngineLevel.SlowPerfect);
            return diff.DiffReport();
        }

        #region IComparer Members

        /// <summary>
        /// x is looked up in hashSrc and y in hashDest, so x must come from src and y from dest.
        /// </summary>
        public int Compare(object x, object y)
        {
            RowModel s1 = x as RowModel;
            RowModel s2 = y as RowModel;
            comparisons++;

            int diff = hashSrc[s1.Index] == hashDest[s2.Index] ? 0 : 1;
            // Example: 500 comparisons out of a worstCount of 1,000 report 50.
            int progress = (int)(comparisons * 100 / worstCount);
            MainWindow.Default.ShowProgress(progress);
            return diff;
        }

        #endregion
    }

    /// <summary>
    /// Gives the diff engine the row count and a row by position, both read straight from the
    /// collection.
    /// </summary>
    public class DiffList : IDiffList
    {
        IRowCollection dataSource;
        public DiffList(IRowCollection dataSource)
        {
            this.dataSource = dataSource;
        }
        #region IDiffList Members

        public int Count()
        {
            return dataSource.Count;
        }

        public object GetByIndex(int index)
        {
            return dataSource.GetItemAt(index);
        }
        #endregion

    }

}
