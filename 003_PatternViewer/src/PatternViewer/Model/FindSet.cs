using System.Collections.Generic;

namespace PatternViewer.Model
{
    /// <summary>
    /// A named group of finds. With ShareMarkerbar its finds draw on the set's one marker bar.
    /// </summary>
    public class FindSet : FindBase
    {
        bool shareMarkerbar;

        public bool ShareMarkerbar
        {
            get { return shareMarkerbar; }
            set
            {
                shareMarkerbar = value;
                NotifyPropertyChanged("ShareMarkerbar");
            }
        }

        public override bool ShouldSerializeFinds()
        {
            return true;
        }

        /// <summary>
        /// The selected finds of the set, or none while the set itself is not selected.
        /// </summary>
        public override IList<Find> GetSelectedFindList()
        {
            if (!Selected)
                return new List<Find>();
            return base.GetSelectedFindList();
        }

        public override string ImageSrc
        {
            get { return "/View/images/findfolder16.png"; }
        }

        public override string ToolTipDescription
        {
            get
            {
                List<string> names = new List<string>();
                foreach (Find f in GetSelectedFindList())
                    names.Add(f.Name);
                return string.Join("\r\n", names.ToArray());
            }
        }
    }
}
