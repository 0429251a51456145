/// <summary>
/// Shares one static flag, starting true, across all derived wrappers.
/// </summary>
internal class NativeResourceBase
{
    public static bool isCleanupEnabled = true;
}
