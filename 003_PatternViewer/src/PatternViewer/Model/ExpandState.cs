/*
 * Tracks whether a row has no expand state, is expanded or is collapsed, stored in a single byte.
 */
namespace PatternViewer.Model
{
    public enum ExpandState : byte { None, Expanded, Collapsed }
}
