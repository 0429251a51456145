/*
 * Static helpers build Revit ElementIds from built-in categories, parameters or integer values
 * through ElementId constructors.
 */
using Autodesk.Revit.DB;

namespace pelriVio;

public static class ElementIdFactory
{
    public static ElementId Create(BuiltInCategory value)
    {
        return new ElementId(value);
    }

    public static ElementId Create(BuiltInParameter value)
    {
        return new ElementId(value);
    }
    
    public static ElementId Create(int value)
    {
        // Widens the int to long so the long constructor is used.
        return new ElementId((long)value);
    }
    
    public static ElementId Create(long value)
    {
        return new ElementId(value);
    }
}
