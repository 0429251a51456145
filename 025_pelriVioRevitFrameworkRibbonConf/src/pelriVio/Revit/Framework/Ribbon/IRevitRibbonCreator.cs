/*
 * Builds the ribbon from an IRibbonConfiguration. One overload takes the UIControlledApplication
 * available during add-in startup, the other the UIApplication; each returns a bool.
 */
using Autodesk.Revit.UI;
using pelriVio.Revit.Framework.Ribbon.Configuration;

namespace pelriVio.Revit.Framework.Ribbon;

public interface IRevitRibbonCreator
{
    bool CreateRibbon(UIControlledApplication controlledUiApp, IRibbonConfiguration ribbonConfiguration);
    bool CreateRibbon(UIApplication uiApp, IRibbonConfiguration ribbonConfiguration);
}
