/*
 * Checks how an Exp turns its Text into a regular expression according to its Type and MatchCase,
 * that a bad pattern fails when RegEx is read, and that changing either setting rebuilds the
 * expression.
 */
using System;
using PatternViewer.Helper;
using PatternViewer.Model;
using Xunit;

namespace PatternViewer.Tests
{
    public class ExpTests
    {
        static bool Matches(string text, Exp.ExpType type, bool matchCase, string input)
        {
            Exp exp = new Exp() { Text = text, Type = type, MatchCase = matchCase };
            return exp.RegEx.IsMatch(input);
        }

        /// <summary>
        /// Text escapes the whole string, so the dot in a.c is literal; WildCard reads * as any run
        /// of characters, even none, and ? as exactly one, so a*c matches ac while a?c matches
        /// neither ac nor abbc.
        /// </summary>
        [Theory]
        [InlineData("a.c", Exp.ExpType.Text, "abc", false)]
        [InlineData("a*c?", Exp.ExpType.WildCard, "abbbcd", true)]
        [InlineData("a*c", Exp.ExpType.WildCard, "ac", true)]
        [InlineData("a?c", Exp.ExpType.WildCard, "ac", false)]
        [InlineData("a?c", Exp.ExpType.WildCard, "abbc", false)]
        [InlineData("a.c", Exp.ExpType.WildCard, "abc", false)]
        [InlineData(@"^\d+$", Exp.ExpType.RegularExpression, "123", true)]
        public void TypeDecidesHowTheTextIsRead(string text, Exp.ExpType type, string input, bool expected)
        {
            Assert.Equal(expected, Matches(text, type, true, input));
        }

        [Fact]
        public void MatchCaseDecidesCase()
        {
            Assert.True(Matches("Error", Exp.ExpType.Text, false, "ERROR here"));
            Assert.False(Matches("Error", Exp.ExpType.Text, true, "ERROR here"));
            Assert.False(Matches("E*r", Exp.ExpType.WildCard, true, "error"));
        }

        [Fact]
        public void ABadPatternIsRefused()
        {
            Exp exp = new Exp() { Text = "(a", Type = Exp.ExpType.RegularExpression };
            Assert.ThrowsAny<ArgumentException>(() => exp.RegEx);
            // Read as Text the same string is escaped, so it builds and matches the literal (a.
            Assert.Matches(RegExHelper.GetRegEx("(a", Exp.ExpType.Text, true), "(a");
        }

        [Fact]
        public void AChangeOfTypeOrCaseRebuildsTheRegEx()
        {
            Exp exp = new Exp() { Text = "a.c" };
            // The default Type reads the dot literally; once the Type is RegularExpression the dot
            // matches any character, and MatchCase then makes upper case fail.
            Assert.DoesNotMatch(exp.RegEx, "abc");
            exp.Type = Exp.ExpType.RegularExpression;
            Assert.Matches(exp.RegEx, "abc");
            exp.MatchCase = true;
            Assert.DoesNotMatch(exp.RegEx, "ABC");
        }
    }
}
