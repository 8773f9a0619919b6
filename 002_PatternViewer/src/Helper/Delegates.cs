/*
 * Declares delegates: one reports progress as a double, the other takes a Find and returns bool.
 */
using PatternViewer;
using log4net;
using Odyssey;
using PatternViewer.Model;

namespace PatternViewer.Helper
{
    public delegate void ProgressDelegate (double percent);

    internal delegate bool FindIteratorDelegate(Find find);
}
