using System;

namespace pelriVio.Core.Localization;

/// <summary>
/// Carries the old and new region abbreviations for IRegionManager.RegionChanged. Neither argument
/// is checked for null.
/// </summary>
public sealed class RegionChangedEventArgs : EventArgs
{
    public RegionChangedEventArgs(
        RegionAbbreviation previousRegion,
        RegionAbbreviation currentRegion)
    {
        PreviousRegion = previousRegion;
        CurrentRegion = currentRegion;
    }
    /// <summary>
    /// Gets the previous region.
    /// </summary>
    public RegionAbbreviation PreviousRegion
    {
        get;
    }

    /// <summary>
    /// Gets the current region.
    /// </summary>
    public RegionAbbreviation CurrentRegion
    {
        get;
    }
}
