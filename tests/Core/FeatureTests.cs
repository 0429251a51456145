/*
 * Checks that Feature names compare without regard to case through ==, != and hash codes, so a
 * HashSet keeps only one of "a" and "A", and that empty or null names throw ArgumentException.
 */
using pelriVio.Core.Licenses;
using Xunit;

namespace pelriVio.Tests.Core;

public class FeatureTests
{
    [Fact]
    public void FeaturesCompareIgnoringCaseAndRejectEmptyNames()
    {
        Assert.True(new Feature("Export") == new Feature("EXPORT"));
        Assert.Equal(new Feature("Export").GetHashCode(), new Feature("eXPORT").GetHashCode());
        Assert.True(new Feature("Export") != new Feature("Import"));
        Assert.False(new Feature("Export") == null);
        Assert.Single(new HashSet<Feature> { new("a"), new("A") });
        Assert.Throws<ArgumentException>(() => new Feature(""));
        Assert.Throws<ArgumentException>(() => new Feature(null));
    }
}
