namespace pelriVio.Core.Localization;

/// <summary>
/// Immutable lookup flags. Empty is default, so every flag is false and VersionName is null.
/// Callers opt in to each active-setting lookup by setting it with an object initializer.
/// </summary>
public readonly struct FileSearchOptions
{
    /// <summary>
    /// Gets an empty <see cref="FileSearchOptions"/>.
    /// </summary>
    public static FileSearchOptions Empty => default;

    /// <summary>
    /// Gets or initializes whether the active region should
    /// be used to find region specific files.
    /// </summary>
    public bool UseActiveRegion
    {
        get;
        init;
    }

    /// <summary>
    /// Gets or initializes whether the active display language
    /// should be used find language specific files.
    /// </summary>
    public bool UseActiveDisplayLanguage
    {
        get;
        init;
    }

    /// <summary>
    /// Gets or initializes whether the active print language should
    /// be used find language specific files.
    /// </summary>
    public bool UseActivePrintLanguage
    {
        get;
        init;
    }

    /// <summary>
    /// Gets or initializes whether or not the version name
    /// should be forced to <see cref="VersionName"/>.
    /// </summary>
    public bool ForceVersionName
    {
        get;
        init;
    }

    /// <summary>
    /// Gets or initializes the version name to force to.
    /// </summary>
    public string? VersionName
    {
        // Paired with ForceVersionName. Nothing here requires one when the other is set, so a null
        // name may arrive with the flag on.
        get;
        init;
    }
}
