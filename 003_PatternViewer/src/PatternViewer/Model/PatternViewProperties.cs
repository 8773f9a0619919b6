using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Xml.Serialization;

namespace PatternViewer.Model
{
    /// <summary>
    /// The settings of one file (its finds, column set, column widths, tailing), kept with the
    /// recent files in Files.xml.
    /// </summary>
    public class PatternViewProperties : PropertyNotifier
    {
        string pathName;
        string title;
        bool hasTail;
        ComparisonType comparisonType;
        ObservableCollection<FindBase> finds = new ObservableCollection<FindBase>();
        FindBase selectedFind;
        List<ViewColumn> viewColumns = new List<ViewColumn>();

        public PatternViewProperties()
        {
            ColumnSetId = ColumnSet.DefaultId;
            FileStatus = new FileStatus();
            TextWrap = TextWrapping.NoWrap;
        }

        /// <summary>
        /// Null for an untitled file.
        /// </summary>
        [XmlAttribute]
        public string PathName
        {
            get { return pathName; }
            set
            {
                pathName = value;
                NotifyPropertyChanged("PathName");
            }
        }

        [XmlAttribute]
        public string Title
        {
            get { return title; }
            set
            {
                title = value;
                NotifyPropertyChanged("Title");
            }
        }

        /// <summary>
        /// Replacing the finds looks the selected find up again by Id in the new list.
        /// </summary>
        public ObservableCollection<FindBase> Finds
        {
            get { return finds; }
            set
            {
                finds = value;
                if (selectedFind != null)
                    selectedFind = FindById(selectedFind.Id);
                NotifyPropertyChanged("Finds");
            }
        }

        FindBase FindById(string id)
        {
            foreach (FindBase fb in finds)
            {
                if (fb.Id == id)
                    return fb;
                foreach (Find f in fb.Finds)
                {
                    if (f.Id == id)
                        return f;
                }
            }
            return null;
        }

        /// <summary>
        /// The find that Find Next, Find Previous and the "this find" commands act on.
        /// </summary>
        [XmlIgnore]
        public FindBase SelectedFind
        {
            get { return selectedFind; }
            set
            {
                selectedFind = value;
                NotifyPropertyChanged("SelectedFind");
            }
        }

        public bool HasSelectedFinds
        {
            get
            {
                foreach (FindBase fb in finds)
                {
                    if (fb.HasSelectedFinds)
                        return true;
                }
                return false;
            }
        }

        [XmlAttribute]
        public string ColumnSetId { get; set; }

        public ColumnSet Columns
        {
            get { return ColumnSet.GetColumnSet(ColumnSetId) ?? ColumnSet.DefaultColumnSet; }
        }

        /// <summary>
        /// Falls back to the default set when the set was removed.
        /// </summary>
        public void RefreshColumns()
        {
            if (ColumnSet.GetColumnSet(ColumnSetId) == null)
                ColumnSetId = ColumnSet.DefaultId;
        }

        public List<ViewColumn> ViewColumns
        {
            get { return viewColumns; }
            set { viewColumns = value; }
        }

        /// <summary>
        /// The width entry of a grid column, added on first use.
        /// </summary>
        public ViewColumn GetViewColumn(string id)
        {
            foreach (ViewColumn vc in viewColumns)
            {
                if (vc.Id == id)
                    return vc;
            }
            ViewColumn c = new ViewColumn() { Id = id };
            viewColumns.Add(c);
            return c;
        }

        /// <summary>
        /// Makes sure the index, notes and default columns and every column of the set have a
        /// width entry.
        /// </summary>
        public void AdjustViewColumns()
        {
            GetViewColumn(ColumnInfo.IndexId);
            GetViewColumn(ColumnInfo.NotesId);
            GetViewColumn(ColumnInfo.DefaultId);
            foreach (ColumnInfo ci in Columns.Columns)
                GetViewColumn(ci.Id);
        }

        /// <summary>
        /// Read position for tailing; starts again with every load.
        /// </summary>
        [XmlIgnore]
        public FileStatus FileStatus { get; set; }

        public void ClearFileStatus()
        {
            FileStatus = new FileStatus();
        }

        [XmlIgnore]
        public bool HasTail
        {
            get { return hasTail; }
            set
            {
                hasTail = value;
                NotifyPropertyChanged("HasTail");
            }
        }

        public bool CanTail
        {
            get { return PathName != null && !FileStatus.Error; }
        }

        public TextWrapping TextWrap { get; set; }

        public ComparisonType ComparisonType
        {
            get { return comparisonType; }
            set
            {
                comparisonType = value;
                NotifyPropertyChanged("ComparisonType");
            }
        }

        public override string ToString()
        {
            return PathName ?? Title;
        }
    }
}
