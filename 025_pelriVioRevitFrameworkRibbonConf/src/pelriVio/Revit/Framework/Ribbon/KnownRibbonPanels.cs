/*
 * String constants for panel ids, in two groups. As const strings they can be passed straight to
 * ConfigurePanel(string), and their values are copied into calling assemblies when those compile,
 * so changing a value requires rebuilding the callers.
 */
namespace pelriVio.Revit.Framework.Ribbon;

public static class KnownRibbonPanels
{
	public const string SolutionsPanel = "LIN_SOLUTIONS_PANEL";
	public const string ManagementPanel = "LIN_MANAGEMENT_PANEL";
	public const string InteropPanel = "LIN_INTEROP_PANEL";
	public const string HelpPanel = "LIN_HELP_PANEL";
	public const string BetaPanel = "LIN_BETA_PANEL";
	
	public const string ProductivityPanel = "LIN_PRODUCTIVITY_PANEL";
	public const string QuickAccessPanel = "LIN_QUICK_ACCESS_PANEL";
	public const string DocumentationPanel = "LIN_DOCUMENTATION_PANEL";
	public const string DeveloperPanel = "LIN_DEVELOPER_PANEL";
	public const string TestingPanel = "LIN_TESTING_PANEL";
	public const string HiddenPanel = "LIN_HIDDEN_PANEL";

}
