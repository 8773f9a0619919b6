// Working replacement for the diff engine (namespace DifferenceEngine), written from PatternViewer's use of it
// in Helper/TextDiff.cs.
using System;
using System.Collections;

namespace DifferenceEngine
{
    /// <summary>
    /// A list the engine compares, read by index.
    /// </summary>
    public interface IDiffList
    {
        int Count();
        object GetByIndex(int index);
    }

    public enum DiffEngineLevel
    {
        SlowPerfect
    }

    public enum DiffStatus
    {
        Unchanged,
        Deleted,
        Added,
        Replaced
    }

    /// <summary>
    /// One run of the report: Length rows with the same status.
    /// </summary>
    public class DiffSpan
    {
        public DiffStatus Status { get; private set; }
        public int Length { get; private set; }

        internal DiffSpan(DiffStatus status, int length)
        {
            Status = status;
            Length = length;
        }
    }

    /// <summary>
    /// Finds a longest common subsequence of two lists. Every source/destination pair is compared
    /// exactly once, as Compare(sourceItem, destinationItem) == 0, into a table of one bit per pair;
    /// the subsequence is then found from the bits in linear extra space (Hirschberg).
    /// </summary>
    public class DiffEngine
    {
        IComparer comparer;
        ulong[] equal;
        int destCount;
        int[] destOf;
        ArrayList report = new ArrayList();

        public DiffEngine(IComparer comparer)
        {
            this.comparer = comparer;
        }

        public void ProcessDiff(IDiffList source, IDiffList destination, DiffEngineLevel level)
        {
            int n = source.Count();
            int m = destination.Count();
            object[] dest = new object[m];
            for (int j = 0; j < m; j++)
            {
                dest[j] = destination.GetByIndex(j);
            }

            destCount = m;
            equal = new ulong[((long)n * m + 63) / 64];
            for (int i = 0; i < n; i++)
            {
                object s = source.GetByIndex(i);
                for (int j = 0; j < m; j++)
                {
                    if (comparer.Compare(s, dest[j]) == 0)
                    {
                        long bit = (long)i * m + j;
                        equal[bit >> 6] |= 1UL << (int)(bit & 63);
                    }
                }
            }

            destOf = new int[n];
            for (int i = 0; i < n; i++)
            {
                destOf[i] = -1;
            }
            Match(0, n, 0, m);
            equal = null;

            report = new ArrayList();
            int si = 0, di = 0;
            for (int i = 0; i <= n; i++)
            {
                if (i < n && destOf[i] < 0) continue;
                int j = i < n ? destOf[i] : m;
                AddChange(i - si, j - di);
                if (i == n) break;

                int len = 1;
                while (i + len < n && destOf[i + len] == j + len) len++;
                report.Add(new DiffSpan(DiffStatus.Unchanged, len));
                i += len - 1;
                si = i + 1;
                di = j + len;
            }
        }

        /// <summary>
        /// The spans in order; together they cover both lists.
        /// </summary>
        public ArrayList DiffReport()
        {
            return report;
        }

        /// <summary>
        /// A gap between unchanged runs: the overlap of the deleted and added rows is a replace, and
        /// the longer side's remainder a delete or an add.
        /// </summary>
        void AddChange(int sourceLength, int destLength)
        {
            int replaced = Math.Min(sourceLength, destLength);
            if (replaced > 0) report.Add(new DiffSpan(DiffStatus.Replaced, replaced));
            if (sourceLength > replaced) report.Add(new DiffSpan(DiffStatus.Deleted, sourceLength - replaced));
            if (destLength > replaced) report.Add(new DiffSpan(DiffStatus.Added, destLength - replaced));
        }

        bool Equal(int i, int j)
        {
            long bit = (long)i * destCount + j;
            return (equal[bit >> 6] & (1UL << (int)(bit & 63))) != 0;
        }

        /// <summary>
        /// Pairs source[a0, a1) with dest[b0, b1) along a longest common subsequence.
        /// </summary>
        void Match(int a0, int a1, int b0, int b1)
        {
            if (a0 >= a1 || b0 >= b1) return;
            if (a1 - a0 == 1)
            {
                for (int j = b0; j < b1; j++)
                {
                    if (Equal(a0, j))
                    {
                        destOf[a0] = j;
                        return;
                    }
                }
                return;
            }

            int mid = (a0 + a1) / 2;
            int[] head = Lengths(a0, mid, b0, b1, true);
            int[] tail = Lengths(mid, a1, b0, b1, false);
            int m = b1 - b0, best = -1, split = b0;
            for (int c = 0; c <= m; c++)
            {
                if (head[c] + tail[m - c] > best)
                {
                    best = head[c] + tail[m - c];
                    split = b0 + c;
                }
            }
            Match(a0, mid, b0, split);
            Match(mid, a1, split, b1);
        }

        /// <summary>
        /// LCS lengths of source[a0, a1) against the first (forward) or last c items of dest[b0, b1).
        /// </summary>
        int[] Lengths(int a0, int a1, int b0, int b1, bool forward)
        {
            int m = b1 - b0;
            int[] row = new int[m + 1];
            for (int k = 0; k < a1 - a0; k++)
            {
                int i = forward ? a0 + k : a1 - 1 - k;
                int diag = 0;
                for (int c = 1; c <= m; c++)
                {
                    int up = row[c];
                    row[c] = Equal(i, forward ? b0 + c - 1 : b1 - c) ? diag + 1 : Math.Max(up, row[c - 1]);
                    diag = up;
                }
            }
            return row;
        }
    }
}
