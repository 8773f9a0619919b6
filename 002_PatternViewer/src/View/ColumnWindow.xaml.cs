using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using PatternViewer.Model;
using PatternViewer.Helper;

namespace PatternViewer.View
{
    /// <summary>
    /// Edits column sets. Edits go to a clone of ColumnSet.AllColumnSets, handed to MainWindow
    /// only in Apply, so Cancel leaves the sets unchanged. Every set ends with its default (rest
    /// of line) and notes columns; they stay last and cannot be removed. ColumnSet keeps the
    /// CellIndex of each column as columns are added, removed and moved.
    /// </summary>
    public partial class ColumnWindow : Window
    {
        ObservableCollection<ColumnSet> columnSets = ObjectHelper.Clone(ColumnSet.AllColumnSets);

        public ColumnWindow()
        {
            InitializeComponent();

            tvColumns.ItemsSource = columnSets;
            // Opens on the set of the active file.
            if (MainWindow.Default.SelectedTab != null)
            {
                ColumnSet current = Util.FindColumnSetById(columnSets, ((PatternView)MainWindow.Default.SelectedTab.Content).Properties.ColumnSetId);
                if (current != null)
                    new VisualHelper().SetSelectedItem(null, current, this.tvColumns);
            }
            Setup();
        }

        /// <summary>
        /// Enables buttons for the current selection. A read-only set and its columns cannot be
        /// changed; the default and notes columns keep their place and have no settings.
        /// </summary>
        private void Setup()
        {
            ColumnInfo column = tvColumns.SelectedItem as ColumnInfo;
            ColumnSet columnSet = column == null ? tvColumns.SelectedItem as ColumnSet : GetParent(column);
            bool locked = columnSet == null || columnSet.ReadOnly;
            bool fixedColumn = column != null && columnSet.Columns.IndexOf(column) >= columnSet.Columns.Count - 2;

            columnPanel.DataContext = column;
            columnPanel.IsEnabled = column != null && !locked && !fixedColumn;
            btAddColumn.IsEnabled = !locked;
            btRemove.IsEnabled = !locked && !fixedColumn;
            if (locked || fixedColumn)
            {
                btUp.IsEnabled = false;
                btDown.IsEnabled = false;
            }
            else if (column != null)
            {
                btUp.IsEnabled = columnSet.Columns.IndexOf(column) != 0;
                btDown.IsEnabled = columnSet.Columns.IndexOf(column) != columnSet.Columns.Count - 3;
            }
            else
            {
                btUp.IsEnabled = columnSets.IndexOf(columnSet) != 0;
                btDown.IsEnabled = columnSets.IndexOf(columnSet) != columnSets.Count - 1;
            }
        }

        private ColumnSet GetParent(ColumnInfo c)
        {
            return columnSets.FirstOrDefault(set => set.Columns.Contains(c));
        }

        private void btAddColumnSet_Click(object sender, RoutedEventArgs e)
        {
            ColumnSet set = new ColumnSet();
            set.Name = Util.GetUniqueName<ColumnSet>(columnSets, "Columns", "Name");
            set.Columns.Add(ObjectHelper.Clone(ColumnInfo.DefaultColumn));
            set.Columns.Add(ObjectHelper.Clone(ColumnInfo.Notes));
            columnSets.Add(set);
            new VisualHelper().SetSelectedItem(null, set, this.tvColumns);
        }

        /// <summary>
        /// The new column goes before the default column and becomes the selection.
        /// </summary>
        private void btAddColumn_Click(object sender, RoutedEventArgs e)
        {
            ColumnSet set = tvColumns.SelectedItem as ColumnSet ?? GetParent((ColumnInfo)tvColumns.SelectedItem);
            ColumnInfo column = new ColumnInfo();
            column.Title = Util.GetUniqueName<ColumnInfo>(set.Columns, "Column", "Title");
            column.Exp.Type = Exp.ExpType.RegularExpression;
            set.Columns.Insert(set.Columns.Count - 2, column);
            new VisualHelper().SetSelectedItem(set, column, this.tvColumns);
        }

        private void btRemove_Click(object sender, RoutedEventArgs e)
        {
            ColumnInfo column = tvColumns.SelectedItem as ColumnInfo;
            ColumnSet set = tvColumns.SelectedItem as ColumnSet;
            string name = column == null ? set.Name : column.Title;
            if (MessageBoxResult.Yes == MessageBox.Show(this, "Delete " + name + " ?", "Confirm Delete", MessageBoxButton.YesNo, MessageBoxImage.Warning))
            {
                if (column != null)
                    GetParent(column).Columns.Remove(column);
                else
                    columnSets.Remove(set);
                Setup();
            }
        }

        private void btUp_Click(object sender, RoutedEventArgs e)
        {
            Move(-1);
        }

        private void btDown_Click(object sender, RoutedEventArgs e)
        {
            Move(1);
        }

        /// <summary>
        /// Setup enables Up/Down only where the move stays within the sets, or within the columns
        /// before the default column.
        /// </summary>
        private void Move(int offset)
        {
            ColumnInfo column = tvColumns.SelectedItem as ColumnInfo;
            if (column != null)
            {
                ObservableCollection<ColumnInfo> columns = GetParent(column).Columns;
                columns.Move(columns.IndexOf(column), columns.IndexOf(column) + offset);
            }
            else
            {
                ColumnSet set = (ColumnSet)tvColumns.SelectedItem;
                columnSets.Move(columnSets.IndexOf(set), columnSets.IndexOf(set) + offset);
            }
            Setup();
        }

        /// <summary>
        /// Checks names and expressions and stops at the first problem with a message; nothing
        /// is applied unless everything passes.
        /// </summary>
        private bool Apply()
        {
            foreach (ColumnSet set in columnSets)
            {
                if (string.IsNullOrEmpty(set.Name))
                {
                    MessageBox.Show(this, "Empty Column Set Name", "Empty Column Set Name", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }
                if (columnSets.Count(s => s.Name == set.Name) > 1)
                {
                    MessageBox.Show(this, "Duplicate Column Set Name: " + set.Name, "Duplicate Column Set Name", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }
                foreach (ColumnInfo column in set.Columns)
                {
                    if (string.IsNullOrEmpty(column.Title))
                    {
                        MessageBox.Show(this, "Empty Column Title in: " + set.Name, "Empty Column Title", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return false;
                    }
                    if (column.Type == ColumnInfo.ColumnType.Fixed)
                        continue;
                    if (string.IsNullOrEmpty(column.Exp.Text))
                    {
                        MessageBox.Show(this, "Empty Expression for: " + column.Title, "Empty Expression", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return false;
                    }
                    try
                    {
                        // Read only so that a bad pattern is reported here, before saving.
                        Regex regex = column.Exp.RegEx;
                    }
                    catch (Exception ex)
                    {
                        string msg = string.Format("Error in Regular Expression: {0}\r\nPlease verify that the expression is correct\r\nError:{1}", column.Exp.Text, ex.Message);
                        MessageBox.Show(this, msg, "Error in Regular Expression", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return false;
                    }
                }
            }

            MainWindow.Default.ApplyColumnChanges(columnSets);
            return true;
        }

        private void btApply_Click(object sender, RoutedEventArgs e)
        {
            Apply();
        }

        private void btOK_Click(object sender, RoutedEventArgs e)
        {
            if (Apply())
                this.DialogResult = true;
        }

        /// <summary>
        /// Attached to the InplaceEdit items: a click on the selected item starts editing its
        /// name, except in a read-only set.
        /// </summary>
        private void tvColumns_MouseDown(object sender, MouseButtonEventArgs e)
        {
            InplaceEdit ip = (InplaceEdit)sender;
            if (ip.Tag == this.tvColumns.SelectedItem)
            {
                ColumnSet set = ip.Tag as ColumnSet ?? GetParent((ColumnInfo)ip.Tag);
                if (set.ReadOnly)
                    return;
                ip.IsInEditMode = true;
            }
        }

        private void tvColumns_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            Setup();
        }
    }
}
