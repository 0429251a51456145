using pelriVio.Core.Localization;

namespace RevitCadWrapper
{
    public partial class IssueReporterImpl
    {
        /// <summary>
        /// The translated name of the analysis a group of issues comes from.
        /// </summary>
        private string GetGroupDisplayName(NativeRecord8F.ModuleKind moduleType) => moduleType switch
        {
            NativeRecord8F.ModuleKind.DT_AnalyseHeating => i18n._TR("Analyse Heizung"),
            NativeRecord8F.ModuleKind.DT_Analyse_TW => i18n._TR("Analyse Trinkwasser"),
            NativeRecord8F.ModuleKind.DT_Analyse_AW => i18n._TR("Analyse Abwasser"),
            NativeRecord8F.ModuleKind.DT_AnalyseVentilation => i18n._TR("Analyse Lüftung"),
            NativeRecord8F.ModuleKind.DT_AnalyseGas => i18n._TR("Analyse Gas"),
            NativeRecord8F.ModuleKind.DT_AnalyseCooling => i18n._TR("Analyse Kälte"),
            NativeRecord8F.ModuleKind.DT_AnalyseSprinkler => i18n._TR("Analyse Sprinkler"),
            _ => string.Empty
        };
    }
}
