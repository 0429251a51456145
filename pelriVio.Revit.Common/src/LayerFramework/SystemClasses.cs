using Autodesk.Revit.DB;

namespace pelriVio.Revit.Common.LayerFramework;

/// <summary>
/// A system class (a medium such as a heating flow) and the MEP system type assigned to it.
/// </summary>
public class SystemClassRecord
{
    public string Name { get; set; }
    public MEPSystemType? MepSystemType { get; set; }
}

/// <summary>
/// The configured system classes; the temporary list is the one being edited.
/// </summary>
public sealed class SystemClassManager
{
    private readonly List<SystemClassRecord> tempRecords_ = new();

    private SystemClassManager()
    {
    }

    public static SystemClassManager Instance { get; } = new();

    public List<SystemClassRecord> GetTempRecordList() => tempRecords_;
}

public static class SystemTypeManager
{
    /// <summary>
    /// Names the system type after its system class; true when its name changed.
    /// </summary>
    public static bool RenameSystemTypeBySystemClass(Document document, MEPSystemType systemType, SystemClassRecord systemClass)
    {
        if (systemType.Document != document || string.IsNullOrEmpty(systemClass.Name) || systemType.Name == systemClass.Name)
            return false;

        systemType.Name = systemClass.Name;
        return true;
    }
}
