using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;
using System.Xml.Serialization;
using PatternViewer.Helper;

namespace PatternViewer.Model
{
    /// <summary>
    /// A Find or a FindSet. Finds holds a set's finds and, for a Find, the Find itself, so callers
    /// walk both alike. Its marker bar shows the matches of its selected finds.
    /// </summary>
    public abstract class FindBase : PropertyNotifier, IMarkable
    {
        protected string name = "";
        protected IMarkerBar markerbar;
        protected ObservableCollection<Find> finds = new ObservableCollection<Find>();
        string id = System.Guid.NewGuid().ToString();
        bool selected;

        [XmlAttribute]
        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                NotifyPropertyChanged("Name");
            }
        }

        /// <summary>
        /// Kept through clones, so a find can be found again in a copied list.
        /// </summary>
        [XmlAttribute]
        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        [XmlAttribute]
        public bool Selected
        {
            get { return selected; }
            set
            {
                selected = value;
                NotifyPropertyChanged("Selected");
            }
        }

        public ObservableCollection<Find> Finds
        {
            get { return finds; }
        }

        /// <summary>
        /// A Find's Finds holds the Find itself, so it is not written (a circular reference).
        /// </summary>
        public virtual bool ShouldSerializeFinds()
        {
            return false;
        }

        public virtual IList<Find> GetSelectedFindList()
        {
            List<Find> list = new List<Find>();
            foreach (Find f in finds)
            {
                if (f.Selected)
                    list.Add(f);
            }
            return list;
        }

        public bool HasSelectedFinds
        {
            get { return GetSelectedFindList().Count > 0; }
        }

        [XmlIgnore]
        public virtual IMarkerBar MarkerBar
        {
            get { return markerbar; }
            set { markerbar = value; }
        }

        [XmlIgnore]
        public IPatternView View { get; set; }

        public abstract string ImageSrc { get; }

        public virtual string ToolTipTitle
        {
            get { return name; }
        }

        public virtual string ToolTipDescription
        {
            get { return null; }
        }

        /// <summary>
        /// Find declares its own Background rather than overriding one, so the bar colour is read
        /// from it here. A set's shared bar is white.
        /// </summary>
        string IMarkable.Background
        {
            get
            {
                Find find = this as Find;
                return find != null ? find.Background : RowModel.DefaultBackground;
            }
        }

        /// <summary>
        /// A find on its own bar marks in its foreground over its background; on a set's shared bar
        /// each find marks in its background colour.
        /// </summary>
        public int Draw(Dictionary<int, RowModel> markerPos, DrawingContext dc, int startX, int endX)
        {
            int count = 0;
            foreach (Find f in GetSelectedFindList())
                count += DrawMarkers(f.Matches, f == this ? f.Foreground : f.Background, MarkerBar, markerPos, dc, startX, endX);
            return count;
        }

        /// <summary>
        /// Draws a line at the bar position of each visible row and records the row there for
        /// hover and click. Returns the number of rows drawn.
        /// </summary>
        internal static int DrawMarkers(IEnumerable<RowModel> rows, string color, IMarkerBar bar, Dictionary<int, RowModel> markerPos, DrawingContext dc, int startX, int endX)
        {
            Pen pen = new Pen(BrushHelper.GetBrush(color), 2);
            int count = 0;
            foreach (RowModel row in rows)
            {
                if (!row.Visible)
                    continue;
                int y = bar.GetMarkerPos(row.DisplayIndex);
                dc.DrawLine(pen, new Point(startX, y), new Point(endX, y));
                markerPos[y] = row;
                count++;
            }
            return count;
        }

        public override string ToString()
        {
            return name;
        }
    }
}
