/*
 * Availability filters shared by tab and item builders; out TImpl makes the returned builder type
 * covariant.
 */
using pelriVio.Core.BetaCodes;
using pelriVio.Core.Licenses;

namespace pelriVio.Revit.Framework.Ribbon.Configuration.Internals;

public interface IRibbonBaseBuilder<out TImpl>
{
    TImpl AvailableIn(string edition);

    TImpl AvailableWith(Feature feature);

    TImpl WithBetaCode(BetaCode betaCode);
}
