/*
 * Read-only view of one configured ribbon child: its editions, features and beta codes, plus a
 * nullable order priority.
 */
using pelriVio.Core.BetaCodes;
using pelriVio.Core.Licenses;

namespace pelriVio.Revit.Framework.Ribbon.Configuration.Internals;

public interface IRibbonChildConfiguration
{
    IReadOnlyCollection<string> Editions { get; }

    IReadOnlyCollection<Feature> Features { get; }

    IReadOnlyCollection<BetaCode> BetaCodes { get; }

    double? OrderPriority { get; }
}
