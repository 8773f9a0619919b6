/*
 * Holds WPF tree utilities that are used with the data grid and tree views. SetSelectedItem stores
 * its target in fields, expands the parent right away, and selects the item on a one-shot timer
 * tick so that item containers have time to be generated. The static helpers search the visual and
 * logical trees by walking children or parents. The detail helpers keep each RowModel's
 * ExpandState in step with the grid's detail rows.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Media;
using System.Windows;
using Xceed.Wpf.DataGrid;
using PatternViewer.Model;
using System.Windows.Media.Imaging;

namespace PatternViewer.Helper
{
    class VisualHelper
    {
        /// <summary>
        /// The colour strings use ARGB hex form, and the dummy colour is taken from LightGray's own
        /// string form.
        /// </summary>
        public static readonly string ADD_BRUSH_COLOR = "#FFA0FFA0";
        public static readonly string REMOVE_BRUSH_COLOR = "#FFFFA0A0";
        public static readonly string DUMMY_BRUSH_COLOR = Brushes.LightGray.ToString();
        public static readonly string REPLACE_BRUSH_COLOR = "#FFFFFFA0";

        /// <summary>
        /// These fields hold the latest SetSelectedItem target until the timer tick reads them. A
        /// new call overwrites them, so it replaces a pending target.
        /// </summary>
        object parentItem, item;
        ItemsControl tv;

        void timer_Tick()
        {
            ItemsControl itemsControl;
            if (parentItem == null)
            {
                itemsControl = tv;
            }
            else
            {
                // ContainerFromItem only searches the control's direct containers, so parentItem
                // must be an immediate child of tv.
                itemsControl = tv.ItemContainerGenerator.ContainerFromItem(parentItem) as ItemsControl;
            }

            // If the containers are not generated yet, the tick gives up silently and nothing is
            // selected or retried.
            if (itemsControl == null)
                return;
            TreeViewItem tvItem = itemsControl.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
            if (tvItem != null)
            {
                tvItem.Focus();
                tvItem.IsSelected = true;
            }
        }

        /// <summary>
        /// Expands the parent first, because a collapsed TreeViewItem does not generate containers
        /// for its children. The selection is then deferred by the 100 ms timer.
        /// </summary>
        public void SetSelectedItem(object parentItem, object item, ItemsControl tv)
        {
            this.parentItem = parentItem;
            this.item = item;
            this.tv = tv;

            TreeViewItem tvItem = null;
            if (parentItem != null)
            {
                tvItem = tv.ItemContainerGenerator.ContainerFromItem(parentItem) as TreeViewItem;
            }
            else if (tv is TreeViewItem)
            {
                tvItem = tv as TreeViewItem;
            }

            if (tvItem != null)
            {
                tvItem.IsExpanded = true;
            }

            new TimerHelper(new TimerHelper.TimerDelegate(timer_Tick));
        }

        /// <summary>
        /// Performs a depth-first search for the first descendant whose type is t or is derived
        /// from t. Interfaces do not match, because only the base-class chain is walked.
        /// </summary>
        public static FrameworkElement FindChild(DependencyObject parent, Type t)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                FrameworkElement child = VisualTreeHelper.GetChild(parent, i) as FrameworkElement;

                if (child != null)
                {
                    if (child.GetType().Equals(t))
                    {
                        return child;
                    }

                    for (Type type = child.GetType(); type != null; type = type.BaseType)
                    {
                        if (type.Equals(t))
                        {
                            return child;
                        }
                    }
                }

                // The search recurses into every child, including children that are not
                // FrameworkElements, so matches under plain visuals are still found.
                FrameworkElement obj = FindChild(VisualTreeHelper.GetChild(parent, i), t);

                if (obj != null)
                {
                    return obj;
                }
            }

            return null;
        }

        /// <summary>
        /// This overload needs the exact type with no subclasses, together with an ordinal,
        /// case-sensitive match on Name.
        /// </summary>
        public static FrameworkElement FindChild(DependencyObject parent, Type t, string name)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                FrameworkElement child = VisualTreeHelper.GetChild(parent, i) as FrameworkElement;

                if (child != null && child.GetType().Equals(t) && string.Equals(child.Name, name))
                {
                    return child;
                }

                FrameworkElement obj = FindChild(VisualTreeHelper.GetChild(parent, i), t, name);

                if (obj != null)
                {
                    return obj;
                }
            }

            return null;
        }

        /// <summary>
        /// Walks up the logical tree and returns the nearest ancestor of type T, or null at the
        /// root. The starting object itself is never tested.
        /// </summary>
        public static T FindLogicalParent<T>(DependencyObject child) where T : DependencyObject
        {
            DependencyObject parentObject = null;

            while (true)
            {
                parentObject = LogicalTreeHelper.GetParent(child);

                if (parentObject == null)
                {
                    return null;
                }

                T parent = parentObject as T;
                if (parent != null)
                {
                    return parent;
                }
                else
                {
                    child = parentObject;
                }
            }
        }

        /// <summary>
        /// Works like FindLogicalParent but walks the visual tree. T is unconstrained so it can be
        /// an interface, which is why the cast goes through object, and default(T) is returned when
        /// no ancestor matches.
        /// </summary>
        public static T FindParent<T>(DependencyObject child)
        {
            DependencyObject parentObject = null;

            while (true)
            {
                parentObject = VisualTreeHelper.GetParent(child);

                if (parentObject == null)
                {
                    return default(T);
                }

                if (parentObject is T)
                {
                    return (T)(object)parentObject;
                }
                else
                {
                    child = parentObject;
                }
            }
        }

        /// <summary>
        /// Returns the first top-level item whose header contains the substring, with
        /// case-sensitive matching. Every item has to be a MenuItem with a string header, otherwise
        /// a cast throws.
        /// </summary>
        public static MenuItem FindMenuItem(System.Windows.Controls.Primitives.MenuBase menu, string match)
        {
            foreach (MenuItem item in menu.Items)
            {
                string header = (string)item.Header;
                if (header.Contains(match))
                {
                    return item;
                }
            }

            return null;
        }


        #region Details
        /// <summary>
        /// HasDetails records that the grid has actually expanded this row, so CollapseDetails only
        /// calls the grid for rows that went through this path.
        /// </summary>
        public static void ExpandDetails(RowModel model, DataGridControl grid)
        {
            if (grid != null)
            {
                grid.ExpandDetails(model);
                model.HasDetails = true;
            }

            model.ExpandState = ExpandState.Expanded;
        }

        public static void CollapseDetails(RowModel model, DataGridControl grid)
        {
            if (grid != null && model.HasDetails)
            {
                grid.CollapseDetails(model);
            }
            
            model.ExpandState = ExpandState.Collapsed;
        }

        /// <summary>
        /// The grid is not null-checked here, so a caller must pass a grid whenever the row may be
        /// expanded. The row ends in None.
        /// </summary>
        public static void HideDetails(RowModel model, DataGridControl grid)
        {
            if (model.ExpandState == ExpandState.Expanded)
            {
                grid.CollapseDetails(model);
            }

            model.ExpandState = ExpandState.None;
        }

        /// <summary>
        /// This does not expand anything: an expanded row is collapsed, and the row always ends in
        /// Collapsed rather than the None set by HideDetails.
        /// </summary>
        public static void ShowDetails(RowModel model, DataGridControl grid)
        {
            if (model.ExpandState == ExpandState.Expanded)
            {
                //don't expand twice
                grid.CollapseDetails(model);
            }

            model.ExpandState = ExpandState.Collapsed;
        }
        #endregion

        /// <summary>
        /// A string with no scheme is treated as a relative URI, and setting UriSource between
        /// BeginInit and EndInit makes the image load from that URI.
        /// </summary>
        public static ImageSource GetImage(string src)
        {
            BitmapImage bmp = new BitmapImage();
            bmp.BeginInit();
            bmp.UriSource = new Uri(src, UriKind.RelativeOrAbsolute);
            bmp.EndInit();
            return bmp;
        }
    }
}
