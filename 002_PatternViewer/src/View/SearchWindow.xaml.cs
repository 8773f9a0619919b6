/*
 * Dialog for editing the search definitions of a PatternView. It keeps two trees: a working list
 * of single Find items and FindSet groups, and a saved-search list held in MainWindow.Default. The
 * constructor clones the view's finds, so edits stay in this copy until Apply validates every item
 * and queues view.ApplyFindChanges. Setup refreshes the editing panel, button states and start/end
 * fields after each selection or list change, and sets changedBySystem so the checkbox handlers
 * ignore its own updates. Save, load and paste clone items from one place into another.
 * IntensityComparer orders colors by summed RGB.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.ObjectModel;
using PatternViewer.Model;
using PatternViewer.Converters;
using PatternViewer.Helper;
using System.Windows.Threading;
using System.ComponentModel.Design;



namespace PatternViewer.View
{
    public partial class SearchWindow : Window
    {
        /// <summary>
        /// Working copy of the view's finds, top-level items only; FindSets hold their own
        /// children. It is bound to the root node of tvFinds and is handed to the view by Apply.
        /// </summary>
        ObservableCollection<FindBase> finds;
        public ObservableCollection<FindBase> Finds { get { return finds; } }
        PatternView view;
        /// <summary>
        /// Holds a reference to the item that was copied, not a clone, so edits made to that item
        /// before pasting carry over into the pasted copy.
        /// </summary>
        object copiedObject;
        /// <summary>
        /// True only while Setup runs, so the Start/End checkbox handlers skip the IsChecked
        /// changes that Setup makes itself.
        /// </summary>
        bool changedBySystem;

        public SearchWindow(PatternView parent,string text)
        {
            InitializeComponent();

            finds = ObjectHelper.Clone(parent.Properties.Finds);
            tbTest.FontFamily = MainWindow.Default.Preferences.FontFamily;
            tbTest.FontSize = MainWindow.Default.Preferences.FontSize;
            view = parent;
            lbForeground.ItemsSource = BrushHelper.PrimaryBrushes;
            lbBackground.ItemsSource = BrushHelper.PrimaryBrushes;
            // Static field on the converter, so the column set stays shared with any other user of
            // FindColumnConverter.
            FindColumnConverter.colSet = parent.Columns;
            cbColumn.ItemsSource = parent.Columns.Columns;

            // Each tree's XAML supplies a fixed root TreeViewItem, and the lists are attached
            // beneath it. The SetSelectedItem calls below rely on this root.
            TreeViewItem root = tvFinds.Items[0] as TreeViewItem;
            root.ItemsSource = finds;

            root = tvSavedFinds.Items[0] as TreeViewItem;
            root.ItemsSource = MainWindow.Default.SavedSearches;

            Setup();
            if (text != null)
            {
                // A non-null text opens the window with a ready-made top-level find for that text.
                AddFind(null, text);
            }
        }

        /// <summary>
        /// Checks the item's position in the list that actually holds it: a set's Finds for a child
        /// find, otherwise the top-level list. For example, with three siblings, index 0 turns off
        /// Up only and index 2 turns off Down only. A lone item turns off both, which keeps UpDown
        /// from moving past either end.
        /// </summary>
        private static void EnableUpDown(ObservableCollection<FindBase> sets, object selectedItem,Button up,Button down)
        {
            FindSet set = selectedItem as FindSet;
            Find find = selectedItem as Find;
            if (find != null)
            {
                FindSet parent = find.Parent;
                if (parent != null)
                {
                    up.IsEnabled = parent.Finds.IndexOf(find) != 0;
                    down.IsEnabled = parent.Finds.IndexOf(find) != parent.Finds.Count - 1;
                }
                else
                {
                    up.IsEnabled = sets.IndexOf(find) != 0;
                    down.IsEnabled = sets.IndexOf(find) != sets.Count - 1;
                }
            }
            else if (set!=null)
            {
                up.IsEnabled = sets.IndexOf(set) != 0;
                down.IsEnabled = sets.IndexOf(set) != sets.Count - 1;
            }
            else
            {
                up.IsEnabled = false;
                down.IsEnabled = false;
            }
        }

        private void Setup()
        {
            try
            {
                changedBySystem = true;
                FindSet set = tvFinds.SelectedItem as FindSet;
                Find find = tvFinds.SelectedItem as Find;
                // The find editor is shown only for a Find. A FindSet, or no selection at all,
                // shows the set panel.
                if (find != null)
                {
                    findBorder.Visibility = Visibility.Visible;
                    findSetBorder.Visibility = Visibility.Collapsed;
                }
                else
                {
                    findSetBorder.Visibility = Visibility.Visible;
                    findBorder.Visibility = Visibility.Collapsed;
                }

                chkMarkerbar.IsEnabled = set != null;

                // A Find is also a FindBase, so Load is enabled for saved single finds as well as
                // saved sets.
                FindBase savedSet = tvSavedFinds.SelectedItem as FindBase;
                Find savedFind = tvSavedFinds.SelectedItem as Find;
                btRemove.IsEnabled = find!=null || set!=null;
                EnableUpDown(finds, tvFinds.SelectedItem, btUp, btDown);

                EnableUpDown(MainWindow.Default.SavedSearches, tvSavedFinds.SelectedItem, btSavedSearchUp, btSavedSearchDown);

                btLoad.IsEnabled = savedSet != null;
                btSave.IsEnabled = find != null || set != null;

                btSavedSearchRemove.IsEnabled = savedFind != null || savedSet != null;

                btCopy.IsEnabled = find != null || set != null;
                // A copied Find can be pasted only once the working list has at least one item. A
                // copied FindSet can always be pasted.
                if (copiedObject == null)
                {
                    btPaste.IsEnabled = false;
                }
                else if (copiedObject is Find && finds.Count == 0)
                {
                    btPaste.IsEnabled = false;
                }
                else
                {
                    btPaste.IsEnabled = true;
                }
                tbFind.IsEnabled = find != null;
                chkMatchCase.IsEnabled = find != null;
                chkSearchInAllColumns.IsEnabled = find != null;
                lbForeground.IsEnabled = find != null;
                lbBackground.IsEnabled = find != null;
                cbWildCard.IsEnabled = find != null;

                // The column picker is used only when the find is limited to one column.
                // chkSearchInAllColumns_Checked calls Setup again to update this.
                cbColumn.IsEnabled = find != null && !find.SearchInAllColumns;


                chkStart.IsEnabled = find != null;
                chkEnd.IsEnabled = find != null;
                // Start == 0 and End == -1 mean an open start and an open end. In those cases the
                // box shows the view's current item index in place of a stored value.
                chkStart.IsChecked = find == null || find.Start == 0;
                chkEnd.IsChecked = find == null || find.End == -1;

                if (find == null)
                {
                    tbStart.Text = "";
                    tbEnd.Text = "";
                }
                else
                {
                    if (find.Start == 0)
                    {
                        tbStart.Text = view.GlobalCurrentItemIndex.ToString();
                    } else
                    {
                        tbStart.Text = find.Start.ToString();
                    }
                    if (find.End == -1)
                    {
                        tbEnd.Text = view.GlobalCurrentItemIndex.ToString();
                    } else
                    {
                        tbEnd.Text = find.End.ToString();
                    }
                }
            }
            finally
            {
                changedBySystem = false;
            }
        }

        /// <summary>
        /// The new find goes at the top level when set is null, otherwise into that set. It is then
        /// selected, so the editor switches to it.
        /// </summary>
        private void AddFind(FindSet set,string text)
        {
            Find find = new Find(set);
            find.Exp.Text = text;
            // Colors are ARGB hex strings, the same form the color lists give back.
            find.Foreground = "#FFC0C0C0";
            find.Background = "#FF505050";
            find.ColumnId = view.Columns.DefaultColumn.Id;
            // Applied at once, like a new set: only selected finds are run.
            find.Selected = true;
            if (set == null)
            {
                finds.Add(find);
                new VisualHelper().SetSelectedItem(null, find, (TreeViewItem)tvFinds.Items[0]);
            }
            else
            {
                set.Finds.Add(find);
                new VisualHelper().SetSelectedItem(set, find, (TreeViewItem)tvFinds.Items[0]);
            }
        }

        private void btAddSet_Click(object sender, RoutedEventArgs e)
        {
            FindSet set = new FindSet();
            set.Name = "Untitled";
            set.Selected = true;
            finds.Add(set);

            new VisualHelper().SetSelectedItem(null, set, (TreeViewItem)tvFinds.Items[0]);
        }

        private void btAdd_Click(object sender, RoutedEventArgs e)
        {
            // When a Find or nothing is selected, set is null and the new find is added at the top
            // level.
            FindSet set = tvFinds.SelectedItem as FindSet;
            AddFind(set,"");
        }

        /// <summary>
        /// Needs a selection, because a null Find and a null FindSet would fail on set.Name. Remove
        /// stays disabled in Setup unless something is selected. A child find is removed from its
        /// parent's list, and anything else from the top-level list.
        /// </summary>
        private void Remove(TreeView tree, ObservableCollection<FindBase> sets)
        {
            Find find = tree.SelectedItem as Find;
            FindSet set = tree.SelectedItem as FindSet;
            string name = find==null ? set.Name :find.Name;
            if (MessageBoxResult.Yes==MessageBox.Show(this, "Delete " + name + " ?", "Confirm Delete", MessageBoxButton.YesNo, MessageBoxImage.Exclamation))
            {
                if (set == null)
                {
                    if (find.Parent == null)
                        sets.Remove(find);
                    else
                        find.Parent.Finds.Remove(find);
                }
                else
                {
                    sets.Remove(set);
                }
            }
        }

        private void btRemove_Click(object sender, RoutedEventArgs e)
        {
            Remove(tvFinds,finds);
            Setup();
        }


        private void btSavedSearchRemove_Click(object sender, RoutedEventArgs e)
        {
            Remove(tvSavedFinds, MainWindow.Default.SavedSearches);
        }

        /// <summary>
        /// A find inside a set moves within its parent. Anything else moves within the top-level
        /// list. For example, Up on index 2 calls Move(2, 1). EnableUpDown keeps the end items from
        /// being moved, since Move would throw for an index outside the list.
        /// </summary>
        private static void UpDown(TreeView tree,ObservableCollection<FindBase> sets, bool up)
        {
            Find find = tree.SelectedItem as Find;
            FindBase set = tree.SelectedItem as FindBase;
            int step = up ? -1 : 1;
            if (find != null && find.Parent!=null)
            {
                FindSet parent = find.Parent;
                parent.Finds.Move(parent.Finds.IndexOf(find), parent.Finds.IndexOf(find) + step);
            }
            else
            {
                sets.Move(sets.IndexOf(set), sets.IndexOf(set) + step);            
            }
        }

        private void btUp_Click(object sender, RoutedEventArgs e)
        {
            UpDown(tvFinds,finds, true);
            Setup();
        }

        private void btDown_Click(object sender, RoutedEventArgs e)
        {
            UpDown(tvFinds,finds, false);
            Setup();
        }

        private void btSavedSearchUp_Click(object sender, RoutedEventArgs e)
        {
            UpDown(tvSavedFinds, MainWindow.Default.SavedSearches, true);
            Setup();
        }

        private void btSavedSearchDown_Click(object sender, RoutedEventArgs e)
        {
            UpDown(tvSavedFinds, MainWindow.Default.SavedSearches, false);
            Setup();
        }

        /// <summary>
        /// Reports only the first problem found, so the user fixes issues one at a time. The set's
        /// own name is checked first, then each child find's name, search text, column and
        /// expression.
        /// </summary>
        private bool Validate(FindBase set)
        {
            if (String.IsNullOrEmpty(set.Name))
            {
                MessageBox.Show(this, "Name is required", "Empty Name", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }

            foreach (Find find in set.Finds)
            {
                if (String.IsNullOrEmpty(find.Name))
                {
                    MessageBox.Show(this, "Name is required", "Empty Name", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return false;
                }
                if (String.IsNullOrEmpty(find.Exp.Text))
                {
                    MessageBox.Show(this, "Empty Search text for item:" + find.Name, "Empty Search Text", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return false;
                }
                // Any message for a column problem comes from Util.CheckFindColumn; here false
                // only stops validation.
                if (!Util.CheckFindColumn(find, view.Columns,false))
                {
                    return false;
                }
                try
                {
                    // The value is not used. Reading RegEx makes a bad pattern throw here, so it
                    // is reported now and not later when the view applies the search.
                    Regex r = find.Exp.RegEx;                    
                }
                catch (Exception x)
                {
                    string error = "Error in Regular Expression:" + find.Exp.Text + "\r\nPlease verify that the expression is correct\r\nError:"+x.Message;
                    MessageBox.Show(this, error, "Error in Regular Expression", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return false;
                }
            }

            return true;
        }

        private bool Apply()
        {
            

            // Any invalid item blocks the whole apply, so the view never gets a partly checked
            // list.
            foreach (FindBase set in finds)
            {
                if (!Validate(set))
                    return false;
            }
            // Saved searches are written as soon as validation passes, before the queued apply
            // runs.
            ConfigHelper.Default.SaveSearches(MainWindow.Default.SavedSearches);

            PatternViewer.Model.Action applyAction = new PatternViewer.Model.Action(()=>
            {
                view.ApplyFindChanges(finds);
                ConfigHelper.Default.SaveMRUFiles(MainWindow.Default.MRUFiles);
            });
            // Queued on the dispatcher rather than run inline, so the click handler finishes
            // first. For OK, this includes setting DialogResult. The lambda uses the finds field
            // itself, so the view gets this window's collection.
            this.Dispatcher.BeginInvoke(applyAction,null);
            return true;
        }

        private void btApply_Click(object sender, RoutedEventArgs e)
        {
            // The result is ignored because Validate has already shown any error message.
            Apply();
        }

        private void btOK_Click(object sender, RoutedEventArgs e)
        {
            // The dialog stays open when validation fails, so the user can correct the item.
            if (Apply())
                DialogResult = true;
        }

        private static void SetupColors(ListBox view)
        {
            view.ItemsSource = BrushHelper.PrimaryBrushes;
        }

        private void chkSearchInAllColumns_Checked(object sender, RoutedEventArgs e)
        {
            Setup();
        }

        private void tvFinds_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The sender is the InplaceEdit whose Tag is its bound item. The first click only
            // selects the item, and a click on the item that is already selected starts inline
            // editing.
            InplaceEdit txt = (InplaceEdit)sender;
            if (txt.Tag == tvFinds.SelectedItem)
                txt.IsInEditMode = true;
        }

        private void tvSavedFinds_MouseDown(object sender, MouseButtonEventArgs e)
        {
            InplaceEdit txt = (InplaceEdit)sender;
            if (txt.Tag == tvSavedFinds.SelectedItem)
                txt.IsInEditMode = true;
        }

        private void btSave_Click(object sender, RoutedEventArgs e)
        {
            // Save is enabled only with a selection. The item is validated before a clone of it is
            // added to the saved list and selected there.
            FindBase set = (FindBase)tvFinds.SelectedItem;
            if (!Validate(set))
                return;
            FindBase newSet = ObjectHelper.Clone(set);
            MainWindow.Default.SavedSearches.Add(newSet);
            new VisualHelper().SetSelectedItem(null, newSet, (TreeViewItem)tvSavedFinds.Items[0]);
        }

        private void btLoad_Click(object sender, RoutedEventArgs e)
        {
            FindBase savedSet = (FindBase)tvSavedFinds.SelectedItem;
            // The loaded copy gets new ids and cleared matches for itself and each child. Its
            // columns are also checked against the current view with the true flag.
            FindBase set = ObjectHelper.Clone(savedSet);
            set.Id = Guid.NewGuid().ToString();

            foreach (Find f in set.Finds)
            {
                f.ResetMatches();
                f.Id = Guid.NewGuid().ToString();
                Util.CheckFindColumn(f, view.Columns,true);
            }

            finds.Add(set);
            new VisualHelper().SetSelectedItem(null, set, (TreeViewItem)tvFinds.Items[0]);
        }

        private void ShareMarkerbarClicked(object sender, RoutedEventArgs e)
        {
            // Runs only for a FindSet, since chkMarkerbar is enabled only when a set is selected.
            // Each find's own MarkerBar is cleared before the sharing flag changes.
            CheckBox chk = (CheckBox)sender;
            FindSet set = (FindSet)tvFinds.SelectedItem;
            foreach (Find find in set.Finds)
            {
                find.MarkerBar = null;
            }
            set.ShareMarkerbar = chk.IsChecked.Value;
        }

        private void chkStart_Checked(object sender, RoutedEventArgs e)
        {
            if (changedBySystem)
                return;
            Find find = (Find)tvFinds.SelectedItem;
            find.Start = 0;
            tbStart.Text = view.GlobalCurrentItemIndex.ToString();
        }

        /// <summary>
        /// Unchecking fixes the start at the current item. For example, with the view at item 120,
        /// Start becomes 120 and the box shows 120. If the current index is 0, Start stays 0, which
        /// Setup shows as checked again.
        /// </summary>
        private void chkStart_Unchecked(object sender, RoutedEventArgs e)
        {
            if (changedBySystem)
                return;
            Find find = (Find)tvFinds.SelectedItem;
            find.Start = view.GlobalCurrentItemIndex;
            tbStart.Text = find.Start.ToString();
        }

        private void chkEnd_Checked(object sender, RoutedEventArgs e)
        {
            if (changedBySystem)
                return;
            Find find = (Find)tvFinds.SelectedItem;
            find.End = -1;
            tbEnd.Text = view.GlobalCurrentItemIndex.ToString();
        }

        /// <summary>
        /// Same as for Start, except that the open value is -1, so any current index becomes a
        /// fixed end.
        /// </summary>
        private void chkEnd_Unchecked(object sender, RoutedEventArgs e)
        {
            if (changedBySystem)
                return;
            Find find = (Find)tvFinds.SelectedItem;
            find.End = view.GlobalCurrentItemIndex;
            tbEnd.Text  = find.End.ToString();

        }

        private void cbColumn_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Find find = tvFinds.SelectedItem as Find;
            ColumnInfo col = cbColumn.SelectedItem as ColumnInfo;
            if (find != null)
            {
                // If no column is picked, ColumnId becomes null.
                find.ColumnId = col == null ? null : col.Id;
            }
        }

        private void tvFinds_SelectionChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            Setup();
        }

        private void tvSavedFinds_SelectionChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            Setup();
        }

        private void btCopy_Click(object sender, RoutedEventArgs e)
        {
            copiedObject = tvFinds.SelectedItem;
            Setup();
        }

        private void btPaste_Click(object sender, RoutedEventArgs e)
        {
            if (copiedObject is FindSet)
            {
                FindSet set = ObjectHelper.Clone((FindSet)copiedObject);
                // The clone shares its finds' match lists and ids with the original (see
                // btLoad_Click).
                set.Id = Guid.NewGuid().ToString();
                foreach (Find f in set.Finds)
                {
                    f.ResetMatches();
                    f.Id = Guid.NewGuid().ToString();
                }
                finds.Add(set);
                new VisualHelper().SetSelectedItem(null, set, (TreeViewItem)tvFinds.Items[0]);
            }
            else
            {
                Find find = ObjectHelper.Clone((Find)copiedObject);
                find.Id = Guid.NewGuid().ToString();
                // A pasted Find goes into the selected set when a set is selected. Otherwise it
                // goes to the top level, even when a child find is selected. Parent is set by hand
                // here because the clone is added directly to the set's list.
                FindSet set = null;
                if (tvFinds.SelectedItem is FindSet)
                {
                    set = (FindSet)tvFinds.SelectedItem;
                    set.Finds.Add(find);
                    find.Parent = set;
                }
                else
                {
                    finds.Add(find);
                }
                new VisualHelper().SetSelectedItem(set, find , (TreeViewItem)tvFinds.Items[0]);
            }
        }
    }

    class IntensityComparer : IComparer<Color>
    {
        public int Compare(Color c1, Color c2)
        {
            // Intensity is R+G+B, from 0 to 765. For example, red (255,0,0) gives 255 and
            // (0,128,128) gives 256, so red sorts first. Colors with equal sums compare as equal.
            int i1 = c1.R + c1.G + c1.B;
            int i2 = c2.R + c2.G + c2.B;

            if (i1 == i2)
                return 0;
            if (i1 >= i2)
                return 1;
            return -1;
        }
    }

}
