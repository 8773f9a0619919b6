using System.Collections.ObjectModel;
using PatternViewer.Model;
using Xunit;

namespace PatternViewer.Tests
{
    public class VariableTests
    {
        [Fact]
        public void TheNameFollowsTheExpressionUntilItIsChanged()
        {
            Variable v = new Variable();
            v.Exp.Text = "\\d+";
            Assert.Equal("\\d+", v.Name);
            v.Exp.Text = "\\w+";
            Assert.Equal("\\w+", v.Name);

            v.Name = "Word";
            v.Exp.Text = "\\s+";
            Assert.Equal("Word", v.Name);
        }

        [Fact]
        public void SetsAreLookedUpByIdInTheSharedList()
        {
            ObservableCollection<VariableSet> saved = VariableSet.AllVariableSets;
            try
            {
                VariableSet first = new VariableSet() { Name = "first" };
                VariableSet twin = new VariableSet() { Id = first.Id };
                VariableSet.AllVariableSets = new ObservableCollection<VariableSet>() { first, twin };
                Assert.Same(first, VariableSet.GetVariableSet(first.Id));
                Assert.Null(VariableSet.GetVariableSet("gone"));
                Assert.Null(VariableSet.DefaultVariableSet);

                VariableSet def = new VariableSet() { Id = VariableSet.DefaultId };
                VariableSet.AllVariableSets.Add(def);
                Assert.Same(def, VariableSet.DefaultVariableSet);
            }
            finally
            {
                VariableSet.AllVariableSets = saved;
            }
        }
    }
}
