/*
 * Checks BetaCode equality and its comparer, which ignore case unless given another string
 * comparer. Also checks the global beta-code check, which reads the codes set on the service from
 * the add-in's locator.
 */
using pelriVio.Core.BetaCodes;
using Xunit;

namespace pelriVio.Tests.Core;

public class BetaCodeTests
{
    [Fact]
    public void EqualityAndHashingIgnoreCase()
    {
        var upper = new BetaCode("ABC");
        var lower = new BetaCode("abc");

        Assert.True(upper == lower);
        Assert.False(upper != lower);
        Assert.Equal(upper.GetHashCode(), lower.GetHashCode());
        // The operators accept null on either side, and two nulls compare equal.
        Assert.False(upper == null);
        Assert.True((BetaCode)null == null);
        Assert.NotEqual(upper, new BetaCode("abd"));
    }

    [Fact]
    public void EmptyOrNullValueIsRejected()
    {
        Assert.Throws<ArgumentException>(() => new BetaCode(""));
        Assert.Throws<ArgumentNullException>(() => new BetaCode(null));
    }

    [Fact]
    public void ComparerTreatsTwoNullsAsEqualAndIgnoresCase()
    {
        var comparer = BetaCodeComparer.Create();

        Assert.True(comparer.Equals(null, null));
        Assert.False(comparer.Equals(new BetaCode("a"), null));
        Assert.True(comparer.Equals(new BetaCode("Abc"), new BetaCode("ABC")));
        Assert.False(BetaCodeComparer.Create(StringComparer.Ordinal).Equals(new BetaCode("Abc"), new BetaCode("ABC")));
        Assert.Throws<ArgumentNullException>(() => BetaCodeComparer.Create(null));
        Assert.Throws<NullReferenceException>(() => comparer.GetHashCode(null));
    }

    [Fact]
    public void CheckAnswersThroughTheLocatorAfterBetaCodesAreSet()
    {
        var service = AddIn.Locator.GetExportedValue<IBetaCodeService>();
        var raised = 0;
        service.BetaCodesChanged += (_, _) => raised++;
        // The service is shared by the whole run, so its codes are cleared first. That call and
        // the next each raise BetaCodesChanged, which gives two.
        service.SetBetaCodes(Array.Empty<BetaCode>());

        Assert.False(BetaCodeCheck.Check(new BetaCode("Feature1")));

        service.SetBetaCodes(new[] { new BetaCode("FEATURE1"), new BetaCode("Feature2_rft") });

        Assert.Equal(2, raised);
        Assert.True(BetaCodeCheck.Check(new BetaCode("feature1")));
        Assert.False(BetaCodeCheck.CheckRFT(new BetaCode("feature1")));
        // The code Feature2_rft enables CheckRFT for Feature2 but not Check, whereas FEATURE1
        // answers Check and not CheckRFT.
        Assert.True(BetaCodeCheck.CheckRFT(new BetaCode("Feature2")));
        Assert.False(BetaCodeCheck.Check(new BetaCode("Feature2")));
    }
}
