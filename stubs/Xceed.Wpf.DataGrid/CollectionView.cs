// Stand-in for the Xceed DataGrid for WPF, written from the program's use of it: the collection view and its descriptions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;

namespace Xceed.Wpf.DataGrid
{
    public class DataGridItemProperty
    {
        public DataGridItemProperty(string name, PropertyDescriptor propertyDescriptor)
        {
            Name = name;
            PropertyDescriptor = propertyDescriptor;
        }

        public IComparer SortComparer { get; set; }
        internal string Name { get; private set; }
        internal PropertyDescriptor PropertyDescriptor { get; private set; }
    }

    public abstract class PropertyDetailDescription
    {
        protected PropertyDetailDescription(PropertyDescriptor relation)
        {
            ItemProperties = new Collection<DataGridItemProperty>();
        }

        public Collection<DataGridItemProperty> ItemProperties { get; private set; }

        protected internal abstract IEnumerable GetDetailsForParentItem(DataGridCollectionViewBase parentCollectionView, object parentItem);
    }

    public class DataGridCollectionViewBase : CollectionView
    {
        protected DataGridCollectionViewBase(IEnumerable source) : base(source)
        {
        }
    }

    /// <summary>
    /// Holds the source's items that pass Filter, ordered by SortDescriptions through the
    /// SortComparer of the item property with the same name. Any change rebuilds the list.
    /// </summary>
    public class DataGridCollectionView : DataGridCollectionViewBase
    {
        private readonly SortDescriptionCollection sortDescriptions = new SortDescriptionCollection();
        private List<object> items = new List<object>();
        private bool sorting;

        public DataGridCollectionView(IEnumerable source) : base(source)
        {
            // Starts empty, while an Xceed view with default settings creates an item property for
            // each public property of the items; here sorting sees only names added to this list,
            // and SortBy does nothing for any other name.
            ItemProperties = new Collection<DataGridItemProperty>();
            DetailDescriptions = new Collection<PropertyDetailDescription>();
            ((INotifyCollectionChanged)sortDescriptions).CollectionChanged += delegate
            {
                if (!sorting) Refresh();
            };
            Refresh();
        }

        public Collection<DataGridItemProperty> ItemProperties { get; private set; }
        public Collection<PropertyDetailDescription> DetailDescriptions { get; private set; }

        public override SortDescriptionCollection SortDescriptions { get { return sortDescriptions; } }
        public override int Count { get { return items.Count; } }
        public override bool IsEmpty { get { return items.Count == 0; } }

        public override int IndexOf(object item)
        {
            return items.IndexOf(item);
        }

        public override object GetItemAt(int index)
        {
            return items[index];
        }

        public override bool Contains(object item)
        {
            return items.Contains(item);
        }

        protected override IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }

        /// <summary>
        /// Sorts by the named item property, ascending unless it is already the ascending sort.
        /// </summary>
        internal void SortBy(string propertyName)
        {
            if (!ItemProperties.Any(p => p.Name == propertyName)) return;
            bool ascending = sortDescriptions.Count == 1 && sortDescriptions[0].PropertyName == propertyName
                && sortDescriptions[0].Direction == ListSortDirection.Ascending;
            sorting = true;
            sortDescriptions.Clear();
            sortDescriptions.Add(new SortDescription(propertyName, ascending ? ListSortDirection.Descending : ListSortDirection.Ascending));
            sorting = false;
            Refresh();
        }

        protected override void RefreshOverride()
        {
            IEnumerable<object> result = SourceCollection.Cast<object>().Where(PassesFilter);
            IOrderedEnumerable<object> ordered = null;
            foreach (SortDescription sort in sortDescriptions)
            {
                DataGridItemProperty property = ItemProperties.FirstOrDefault(p => p.Name == sort.PropertyName);
                if (property == null) continue;
                IComparer comparer = property.SortComparer ?? System.Collections.Comparer.Default;
                IComparer<object> keyComparer = Comparer<object>.Create(comparer.Compare);
                Func<object, object> key = item => property.PropertyDescriptor.GetValue(item);
                bool descending = sort.Direction == ListSortDirection.Descending;
                if (ordered == null)
                    ordered = descending ? result.OrderByDescending(key, keyComparer) : result.OrderBy(key, keyComparer);
                else
                    ordered = descending ? ordered.ThenByDescending(key, keyComparer) : ordered.ThenBy(key, keyComparer);
            }
            object current = CurrentItem;
            items = (ordered ?? result).ToList();
            int position = items.IndexOf(current);
            SetCurrent(position < 0 ? null : current, position);
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        protected override void ProcessCollectionChanged(NotifyCollectionChangedEventArgs args)
        {
            // Every change of the source becomes a full refresh that raises only Reset, so
            // listeners never get the Add, Remove or Replace events that WPF's CollectionView
            // passes on.
            RefreshOverride();
        }
    }
}
