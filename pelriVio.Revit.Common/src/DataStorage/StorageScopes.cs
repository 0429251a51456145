using Autodesk.Revit.DB;

namespace pelriVio.Revit.Common.DataStorage;

/// <summary>
/// The part of the product's stored data that belongs to one network discipline.
/// </summary>
public sealed class StorageScope
{
    public StorageScope(string name) => Name = name;

    public string Name { get; }
}

public static class NetStorageScopes
{
    public static StorageScope General { get; } = new("General");
    public static StorageScope Heating { get; } = new("Heating");
    public static StorageScope PotableWater { get; } = new("PotableWater");
    public static StorageScope WasteWater { get; } = new("WasteWater");
    public static StorageScope Ventilation { get; } = new("Ventilation");
    public static StorageScope Gas { get; } = new("Gas");
    public static StorageScope Cooling { get; } = new("Cooling");
}

public static class SharedParametersManager
{
    /// <summary>
    /// The value of the named parameter of the element whose id or unique id is given.
    /// </summary>
    public static bool TryGetParameterValue(Document document, string elementId, string name, ref string value)
    {
        var element = document?.GetElementWithAnyIdOrHandle(elementId);
        if (element == null || !element.TryGetValue(name, out var found))
            return false;
        value = found;
        return true;
    }
}
