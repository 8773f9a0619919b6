/*
 * Represents one search entry: an expression, the style for matching rows (foreground, background,
 * bold, italic), an optional column restriction, a Start/End range and the set of matched rows.
 * Setters raise change notifications through the base class. The Find follows its expression:
 * while its name equals the expression's previous text, a text change renames it, so a name the
 * user picked is kept. Parent, Matches and MarkerBar are excluded from XML serialization.
 */
using System;
using System.Collections.Generic;

namespace PatternViewer.Model
{
	public class Find : FindBase
	{
		private string foreground, background;
		private bool isBold, isItalic;
		private bool searchInAllColumns = true;
		private string columnId;
		private FindSet parent;
		private int start;
		private int end = -1;
		/// <summary>
		/// Swapping the expression moves the change handler from the old Exp to the new one. If the
		/// name still equals the old expression's previous text, the Find takes the new
		/// expression's text as its name.
		/// </summary>
		public Exp Exp
		{
			get
			{
				return exp;
			}
			set
			{
				if(exp==value)
					return;
				if(exp == null)
				{
					throw new Exception("Find:"+name+": Exp=null");
				}
				exp.PropertyChanged -= exp_PropertyChanged;
				if(name == exp.OldText)
				{
					Name = value.Text;
				}
				exp = value;
				exp.PropertyChanged += exp_PropertyChanged;
				NotifyPropertyChanged("Exp");
			}
		}

		/// <summary>
		/// Renames only while the name equals the expression's previous text, so a renamed Find no
		/// longer follows edits.
		/// </summary>
		private void exp_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if(e.PropertyName == "Text" && name == exp.OldText)
			{
				Name = exp.Text;
			}
		}
		private Exp exp = new Exp();
		/// <summary>
		/// A hash set, so adding the same row again keeps one entry.
		/// </summary>
		private ICollection<RowModel> matches = new HashSet<RowModel>();
		/// <summary>
		/// Registers the new Find and starts following its expression; Parent stays null in this
		/// form.
		/// </summary>
		public Find()
		{
			finds.Add(this);
			exp.PropertyChanged += exp_PropertyChanged;
		}

		public Find(FindSet parent)
		{
			Parent = parent;
			finds.Add(this);
			exp.PropertyChanged += exp_PropertyChanged;
		}

		[System.Xml.Serialization.XmlIgnore]
		public FindSet Parent
		{
			get
			{
				return parent;
			}
			set
			{
				parent = value;
			}
		}

		[System.Xml.Serialization.XmlIgnore]
		public ICollection<RowModel> Matches
		{
			get
			{
				return matches;
			}
			set
			{
				matches = value;
			}
		}

		/// <summary>
		/// Replaces the set rather than clearing it, so a caller still holding the old collection
		/// keeps its rows.
		/// </summary>
		public void ResetMatches()
		{
			matches = new HashSet<RowModel>();
		}

		/// <summary>
		/// A Find whose parent shares one marker bar may not get its own; only null can be assigned
		/// then.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public override IMarkerBar MarkerBar
		{
			get
			{
				return markerbar;
			}
			set
			{
				if(parent != null && parent.ShareMarkerbar && value != null)
				{
					throw new Exception("Setting Markerbar when ShareMarkerbar is true");
				}
				markerbar = value;
			}
		}

		public string Foreground
		{
			get
			{
				return foreground;
			}
			set
			{
				foreground = value;
				NotifyPropertyChanged("Foreground");
			}
		}

		public string Background
		{
			get
			{
				return background;
			}
			set
			{
				background = value;
				NotifyPropertyChanged("Background");
			}
		}
		public bool IsBold
		{
			get
			{
				return isBold;
			}
			set
			{
				isBold = value;
				NotifyPropertyChanged("IsBold");
			}
		}
		public bool IsItalic
		{
			get
			{
				return isItalic;
			}
			set
			{
				isItalic = value;
				NotifyPropertyChanged("IsItalic");
			}
		}

		/// <summary>
		/// Start and End notify only on a real change, unlike the style setters, which notify on
		/// every assignment.
		/// </summary>
		public int Start
		{
			get
			{
				return start;
			}
			set
			{
				if(start == value)
					return;
				start = value;
				NotifyPropertyChanged("Start");
			}
		}
		public int End
		{
			get
			{
				return end;
			}
			set
			{
				if(end == value)
					return;
				end = value;
				NotifyPropertyChanged("End");
			}
		}
		public bool SearchInAllColumns
		{
			get
			{
				return searchInAllColumns;
			}
			set
			{
				searchInAllColumns = value;
				NotifyPropertyChanged("SearchInAllColumns");
			}
		}
		public string ColumnId
		{
			get
			{
				return columnId;
			}
			set
			{
				if(columnId != value)
				{
					columnId = value;
					NotifyPropertyChanged("ColumnId");
				}
			}
		}
		/// <summary>
		/// Returns null when no column is chosen, without touching columnSet.
		/// </summary>
		public ColumnInfo GetColumn(ColumnSet columnSet)
		{
			if(columnId == null)
				return null;
			return columnSet.GetColumn(columnId);
		}

		public override string ImageSrc
		{
			get
			{
				return "/View/images/find16.png";
			}
		}
		public override string ToolTipTitle
		{
			get
			{
				return "Search: "+name;
			}
		}

	}
}
