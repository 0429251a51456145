namespace pelriVio.Revit.CadConnector;

/// <summary>
/// Holds shared static batch state: a current id and a processing flag, both settable only inside
/// this assembly.
/// </summary>
public static class CommandBatchInfo
{
    public static int CurrentId { get; internal set; }
    public static bool Processing { get; internal set; } = false;
}
