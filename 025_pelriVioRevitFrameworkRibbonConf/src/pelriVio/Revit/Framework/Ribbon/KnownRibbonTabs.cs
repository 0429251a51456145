/*
 * Const string tab ids usable with ConfigureTab(string); as constants, their values are copied
 * into calling assemblies at compile time.
 */
namespace pelriVio.Revit.Framework.Ribbon;

public static class KnownRibbonTabs
{
    
    public const string PelrivioTab = "LIN_TAB";
    public const string ToolsTab = "LIN_TOOLS_TAB";
    public const string DevelopersTab = "LIN_DEV_TAB";
    public const string AddinTab = "ADDIN_TAB";
    public const string ModifyTab = "MODIFY_TAB";

}
