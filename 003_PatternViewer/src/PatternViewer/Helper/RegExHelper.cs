using System.Text.RegularExpressions;
using PatternViewer.Model;

namespace PatternViewer.Helper
{
    public static class RegExHelper
    {
        /// <summary>
        /// Text matches literally, WildCard takes * and ?, RegularExpression is used as written.
        /// An invalid pattern throws ArgumentException.
        /// </summary>
        public static Regex GetRegEx(string text, Exp.ExpType type, bool matchCase)
        {
            string pattern = text;
            if (type == Exp.ExpType.Text)
                pattern = Regex.Escape(text);
            else if (type == Exp.ExpType.WildCard)
                pattern = Regex.Escape(text).Replace(@"\*", ".*").Replace(@"\?", ".");
            return new Regex(pattern, matchCase ? RegexOptions.None : RegexOptions.IgnoreCase);
        }
    }
}
