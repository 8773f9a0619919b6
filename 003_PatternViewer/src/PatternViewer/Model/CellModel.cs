/*
 * Cell models hold a cell's text together with the delimiter that ended it, exposed as XML
 * attributes and returned by ToString as the text alone. Text cells end with no delimiter,
 * delimited cells end with the one given at construction, and comment cells always end with "§".
 */
namespace PatternViewer.Model
{
    public abstract class CellModel
    {
        /// <summary>
        /// Parameterless constructors leave the content as an empty string.
        /// </summary>
        protected CellModel() {}
        protected CellModel(string cont) {
            content = cont;
        }
        [System.Xml.Serialization.XmlAttribute]
        public string Content {
            get{ return content;}
        }
        [System.Xml.Serialization.XmlAttribute]
        public abstract string EndingDelimiter {
            get;
        }
        public override string ToString() {
            return Content;
        }

        string content = "";
    }

    public class TextCellModel : CellModel
    {
        public TextCellModel() { }
        public TextCellModel(string cont) : base(cont) { }

        [System.Xml.Serialization.XmlAttribute]
        public override string EndingDelimiter  {
            get { return "";}
        }
    }

    public class DelimitedCellModel : CellModel 
    {
        public DelimitedCellModel() { }
        public DelimitedCellModel(string cont) : base(cont) { }
        /// <summary>
        /// Content goes to the base class; only this subclass stores a delimiter, which stays empty
        /// unless this constructor supplies one.
        /// </summary>
        public DelimitedCellModel(string cont, string delim) : base(cont) {  
            delimiter = delim;
        }
        [System.Xml.Serialization.XmlAttribute]
        public override string EndingDelimiter {
            get { return delimiter; }
        }
        string delimiter = "";
    }

    public class CommentCellModel : CellModel
    {
        public CommentCellModel() { }
        public CommentCellModel(string cont) : base(cont) { }
        [System.Xml.Serialization.XmlAttribute]
        public override string EndingDelimiter  {
            get { return "§";}
        }
    }
}
