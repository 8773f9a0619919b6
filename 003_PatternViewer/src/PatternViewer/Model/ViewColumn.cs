using System.Xml.Serialization;

namespace PatternViewer.Model
{
    /// <summary>
    /// The saved display width of one grid column of a file, keyed by the column's Id.
    /// </summary>
    public class ViewColumn
    {
        public ViewColumn()
        {
            Width = 100;
        }

        [XmlAttribute]
        public string Id { get; set; }

        [XmlAttribute]
        public double Width { get; set; }
    }
}
