/*
 * Edits groups of named regular-expression variables in a tree, working on a clone of
 * VariableSet.AllVariableSets so changes stay local until applied. Each button handler changes the
 * cloned collection and then calls Setup, directly or through the selection-changed event, to
 * recompute which buttons are enabled for the current selection. Apply checks every group and
 * variable, compiling each expression, and only if all pass replaces AllVariableSets with a fresh
 * clone and saves it through ConfigHelper. Closing without OK or Apply leaves the shared
 * collection untouched.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PatternViewer.Model;
using PatternViewer.Helper;
using Odyssey;
using Odyssey.Controls;
namespace PatternViewer.View
{
    /// <summary>
    /// Interaction logic for PatternWindow.xaml
    /// </summary>
    public partial class PatternWindow : Window
    {
        private PatternViewBase parent;
        /// <summary>
        /// The working copy bound to the tree; handlers mutate it and Apply copies it back.
        /// </summary>
        ObservableCollection<VariableSet> variableSets = ObjectHelper.Clone(VariableSet.AllVariableSets);
        /// <summary>
        /// Holds a reference to whatever was selected when Copy was pressed, not a copy of it;
        /// cloning happens at paste time, so edits made after copying show up in later pastes.
        /// </summary>
        private object copiedObject;
        public PatternWindow()
        {
            InitializeComponent();

            tvVariables.ItemsSource = variableSets;
            Setup();

        }
        private void Setup()
        {
            VariableSet variableSet = tvVariables.SelectedItem as VariableSet;
            Variable variable = tvVariables.SelectedItem as Variable;
            // A selected read-only group disables every editing control at once; the checks below
            // then only run for editable selections.
            if (variableSet != null && variableSet.ReadOnly)
            {
                tbVariable.IsEnabled = false;
                chkMatchCase.IsEnabled = false;
                btAddVariable.IsEnabled = false;
                btRemoveVariableSet.IsEnabled = false;
                btCopy.IsEnabled = false;
                btPaste.IsEnabled = false;
                cbWildCard.IsEnabled = false;
                btUpVariableSet.IsEnabled = false;
                btDownVariableSet.IsEnabled = false;
            }
            else
            {
                tbVariable.IsEnabled = variable != null;
                chkMatchCase.IsEnabled = variable != null;
                btAddVariable.IsEnabled = variableSet != null;
                btRemoveVariableSet.IsEnabled = tvVariables.SelectedItem != null;
                btUpVariableSet.IsEnabled = variableSet != null && tvVariables.SelectedItem != null;
                btCopy.IsEnabled = variableSet != null || variable != null;
                // A variable is pasted into the selected group, so it needs a selection.
                btPaste.IsEnabled = copiedObject is VariableSet || (copiedObject != null && tvVariables.SelectedItem != null);
                cbWildCard.IsEnabled = variable != null;
                if (variable != null)
                {
                    VariableSet parent = GetParent(variable);
                    // For a group with three variables, the first has Up disabled, the third has
                    // Down disabled and a lone variable has both disabled, which keeps the Move
                    // calls in the up and down handlers in range.
                    btUpVariableSet.IsEnabled = parent.Variables.IndexOf(variable) != 0;
                    btDownVariableSet.IsEnabled = parent.Variables.IndexOf(variable) != (parent.Variables.Count - 1);

                }
                else if (variableSet != null)
                {
                    // The same first-and-last rule is applied to the groups themselves within the
                    // top-level collection.
                    btUpVariableSet.IsEnabled = variableSets.IndexOf(variableSet) != 0;
                    btDownVariableSet.IsEnabled = variableSets.IndexOf(variableSet) != (variableSets.Count - 1);
                }
                else
                {
                    btUpVariableSet.IsEnabled = false;
                    btDownVariableSet.IsEnabled = false;
                }
            }
            


        }

        /// <summary>
        /// The new variable goes into the selected group, or into the group that holds the selected
        /// variable.
        /// </summary>
        private void btAddVariable_Click(object sender, RoutedEventArgs e)
        {
            Variable selectedVariable = this.tvVariables.SelectedItem as Variable;
            VariableSet variableSet = this.tvVariables.SelectedItem as VariableSet;
            if (variableSet == null)
                variableSet = GetParent(selectedVariable);
            Variable newVariable = new Variable();
            newVariable.Selected = true;
            variableSet.Variables.Add(newVariable);
            // SetSelectedItem is given the group and the new variable so the tree can select it.
            new VisualHelper().SetSelectedItem(variableSet, newVariable, this.tvVariables);

        }

        /// <summary>
        /// Searches the groups in order and returns the first whose Variables contains v, or null
        /// if none does; callers dereference the result directly, so they expect v to be in
        /// variableSets.
        /// </summary>
        private VariableSet GetParent(Variable v)
        {
            foreach (VariableSet set in variableSets)
            {
                if (set.Variables.Contains(v))
                    return set;
            }
            return null;
        }

        private void btRemove_Click(object sender, RoutedEventArgs e)
        {
            Variable selectedVariable = this.tvVariables.SelectedItem as Variable;
            VariableSet variableSet = this.tvVariables.SelectedItem as VariableSet;
            // The name shown in the confirmation prompt comes from whichever kind of item is
            // selected.
            string name = selectedVariable == null ? variableSet.Name : selectedVariable.Name;
            // Only groups are protected from removal: the last group cannot be deleted, while a
            // group may be left with no variables.
            if (variableSet !=null && variableSets.Count == 1)
            {
                MessageBox.Show(this, "At least one group is required", "Remove group", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            else if (MessageBoxResult.Yes == MessageBox.Show(this, "Delete " + name + " ?", "Confirm Delete", MessageBoxButton.YesNo, MessageBoxImage.Warning))
            {
                if (variableSet == null)
                {
                    VariableSet parent = GetParent(selectedVariable);
                    parent.Variables.Remove(selectedVariable);
                }
                else
                {
                    variableSets.Remove(variableSet);
                }
                Setup();
            }
        }

        private void btUp_Click(object sender, RoutedEventArgs e)
        {
            Variable selectedVariable = this.tvVariables.SelectedItem as Variable;
            VariableSet variableSet = this.tvVariables.SelectedItem as VariableSet;
            if (selectedVariable != null)
            {
                VariableSet parent = GetParent(selectedVariable);
                // Moving from index i to i - 1 swaps the item with its upper neighbour, for
                // example index 2 moves to 1; Setup disables Up at index 0, so the target is never
                // negative.
                parent.Variables.Move(parent.Variables.IndexOf(selectedVariable), parent.Variables.IndexOf(selectedVariable)-1);
            }
            else
                variableSets.Move(variableSets.IndexOf(variableSet), variableSets.IndexOf(variableSet) - 1);
            Setup();
        }


        private void btDown_Click(object sender, RoutedEventArgs e)
        {
            Variable selectedVariable = this.tvVariables.SelectedItem as Variable;
            VariableSet variableSet = this.tvVariables.SelectedItem as VariableSet;
            if (selectedVariable != null)
            {
                VariableSet parent = GetParent(selectedVariable);
                // Moving from index i to i + 1 swaps the item with its lower neighbour; Setup
                // disables Down for the last item, so the target stays within the collection.
                parent.Variables.Move(parent.Variables.IndexOf(selectedVariable), parent.Variables.IndexOf(selectedVariable) + 1);
            }
            else
                variableSets.Move(variableSets.IndexOf(variableSet), variableSets.IndexOf(variableSet) + 1);
            Setup();
        }

        private void btAddVariableSet_Click(object sender, RoutedEventArgs e)
        {
            VariableSet newVariableSet = new VariableSet();
            newVariableSet.Name = Util.GetUniqueName<VariableSet>(variableSets, "Group", "Name");
            variableSets.Add(newVariableSet);
            // A null parent tells SetSelectedItem the new group sits at the top level of the tree.
            new VisualHelper().SetSelectedItem(null, newVariableSet, this.tvVariables);
        }

        /// <summary>
        /// Checks run group by group, first the group name and then each variable's name, text and
        /// expression; the first failure shows a warning and returns false before anything is
        /// stored or saved.
        /// </summary>
        private bool Apply()
        {
            foreach (VariableSet variableSet in variableSets)
            {
                if (string.IsNullOrEmpty(variableSet.Name))
                {
                    MessageBox.Show(this, "Empty Group Name", "Empty Group Name", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }
                foreach (Variable variable in variableSet.Variables)
                {
                    if (string.IsNullOrEmpty(variable.Name))
                    {
                        MessageBox.Show(this, "Empty Variable Name", "Empty Variable Name", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return false;
                    }
                    if (string.IsNullOrEmpty(variable.Exp.Text))
                    {
                        MessageBox.Show(this, "Empty Variable Text for: " + variable.Name, "Empty Variable Text", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return false;
                    }
                    try
                    {
                        // The value is discarded; reading RegEx is relied on to throw for a
                        // pattern that does not compile, which is reported below.
                        Regex regex = variable.Exp.RegEx;
                    }
                    catch (Exception ex)
                    {
                        string msg = string.Format("Error in Regular Expression: {0}\r\nPlease verify that the expression is correct\r\nError:{1}", variable.Exp.Text, ex.Message);
                        MessageBox.Show(this, msg, "Error in Regular Expression", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return false;
                    }
                }
            }
           

            // A copy is stored, so later edits here reach AllVariableSets only through another
            // Apply.
            VariableSet.AllVariableSets = ObjectHelper.Clone(variableSets);
            // Saving follows the assignment, so the freshly stored collection is the one
            // persisted.
            ConfigHelper.Default.SaveVariables();
            return true;
        }

        private void btApply_Click(object sender, RoutedEventArgs e)
        {
            // Apply keeps the window open whether it succeeds or not.
            Apply();
        }

        private void btOK_Click(object sender, RoutedEventArgs e)
        {
            // The dialog closes only if every check passed and the changes were stored.
            if (Apply())
                this.DialogResult = true;
        }

        /// <summary>
        /// Editing starts only when the clicked element's Tag is the item already selected, so the
        /// first click selects and a second click edits; read-only groups never enter edit mode.
        /// </summary>
        private void tvVariables_MouseDown(object sender, MouseButtonEventArgs e)
        {
            InplaceEdit ip = (InplaceEdit)sender;
            if (ip.Tag == this.tvVariables.SelectedItem)
            {
                VariableSet variableSet = tvVariables.SelectedItem as VariableSet;
                if (variableSet != null && variableSet.ReadOnly)
                    return;
                ip.IsInEditMode = true;
            }
        }

        private void tvVariables_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            Setup();
        }

        private void btCopy_Click(object sender, RoutedEventArgs e)
        {
            this.copiedObject = this.tvVariables.SelectedItem;
            Setup();
        }

        private void btPaste_Click(object sender, RoutedEventArgs e)
        {
            // A pasted group is cloned again on each paste, so repeated pastes give independent
            // groups; the copy keeps the original name and is added at the end of the list.
            if (this.copiedObject is VariableSet)
            {
                VariableSet set = ObjectHelper.Clone(((VariableSet)this.copiedObject));
                this.variableSets.Add(set);
                new VisualHelper().SetSelectedItem(null, set, this.tvVariables);
            }
            else
            {
                // A pasted variable is cloned and added to the selected group, or to the group
                // holding the selected variable, which Setup requires to exist before Paste is
                // enabled.
                Variable variable = ObjectHelper.Clone(((Variable)this.copiedObject));
                VariableSet set = null;
                if( tvVariables.SelectedItem is VariableSet)
                    set = (VariableSet)tvVariables.SelectedItem;
                else
                    set = GetParent((Variable)tvVariables.SelectedItem);
                set.Variables.Add(variable);
                new VisualHelper().SetSelectedItem(set, variable, this.tvVariables);
            }

        }

        private void InplaceEdit_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }


    }
}
