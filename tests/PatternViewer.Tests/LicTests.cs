/*
 * Checks that Lic.Dec refuses an empty key, and a key of the template's length whose content it
 * rejects, each with its own message.
 */
using System;
using PatternViewer.Model;
using Xunit;

namespace PatternViewer.Tests
{
    public class LicTests
    {
        [Fact]
        public void AnEmptyKeyIsRefused()
        {
            Exception e = Assert.ThrowsAny<Exception>(() => Lic.Dec(""));
            Assert.Equal("License Key is empty.", e.Message);
        }

        [Fact]
        public void AKeyOfAnotherSchemaIsRefused()
        {
            string key = new string('0', Lic.template.Length - 1) + "2";
            Exception e = Assert.ThrowsAny<Exception>(() => Lic.Dec(key));
            Assert.Equal("Error 103", e.Message);
        }
    }
}
