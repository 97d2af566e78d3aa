/*
 * Loads the shipped PRS table, then builds rows by key. afluct1 gives its borders and its p95
 * column by header name. A newly built PrsValue reports Value -1, and each listed key has a
 * positive upper border.
 */
using Xunit;

namespace NormeZo.Tests
{
    public class PrsValueTests
    {
        [Fact]
        public void ShippedPrsTableGivesEachRowItsColumnsByHeaderName()
        {
            PrsValue.readPrsTableFromResource();

            var fluct = new PrsValue("afluct1");
            Assert.Equal(0, fluct.getLowerBorder());
            Assert.Equal(3.5, fluct.getValueOfPercent("p95"));
            Assert.Equal(10, fluct.getUpperBorder());
            Assert.Equal(-1, fluct.Value);
            foreach (string key in new[] { "Romberg.1", "Romberg.2", "afluct4", "avel4", "ar4", "tRisk" })
                Assert.True(new PrsValue(key).getUpperBorder() > 0);
        }
    }
}
