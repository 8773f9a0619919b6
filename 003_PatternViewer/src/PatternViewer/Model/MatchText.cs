/*
 * A run of text tagged as normal text, a delimiter or a match; ToString returns only the text.
 */
using System;

namespace PatternViewer.Model
{
    public class MatchText
    {
        public enum MatchType { 
            Normal,
            Delimiter,
            Match
        }
        public MatchText(MatchType type, string text){
            Type = type;
            Text = text;
        }        
        public string Text;        
        public MatchType Type;

        public override string ToString() {
            return Text;
        }
    }
}
