using System;
using System.Collections.Generic;

namespace pelriVio.Core.Localization;

/// <summary>
/// A component that manages region settings.
/// </summary>
public interface IRegionManager
{
    /// <summary>
    /// Raised when the region changes.
    /// </summary>
    event EventHandler<RegionChangedEventArgs>? RegionChanged;

    /// <summary>
    /// Gets a list of available region abbreviations.
    /// </summary>
    /// <returns>A collection of all avaiable region abbreviations.</returns>
    IReadOnlyList<RegionAbbreviation> GetAvailableRegions();

    /// <summary>
    /// Gets the currently set <see cref="RegionAbbreviation"/>.
    /// </summary>
    /// <returns>The currently set <see cref="RegionAbbreviation"/></returns>
    RegionAbbreviation GetRegion();

    /// <summary>
    /// Changes the current region to the specified region.
    /// </summary>
    /// <param name="regionAbbreviation">The <see cref="RegionAbbreviation"/> of the region to change to.</param>
    void ChangeRegion(RegionAbbreviation regionAbbreviation);
}
