/*
 * Checks that a Variable's Name mirrors its expression text until Name is set directly, after
 * which text changes no longer affect it.
 */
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
    }
}
