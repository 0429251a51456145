/*
 * Turns analysis-module results into issue events for subscribers. Each analysis kind maps to a
 * fixed group id and a discipline code, and the group id is stamped on every event. ReportIssues
 * raises a group registration event before the report event, so listeners learn the group, its
 * display name and discipline first. InvalidateIssues raises only the invalidation event, with
 * optional label, state and type filters copied from the caller's arrays. One shared instance is
 * exported both as itself and as IIssueReporter.
 */
using pelriVio.Common.Issues;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace RevitCadWrapper
{
    [Export(typeof(IssueReporterImpl))]
    [Export(typeof(IIssueReporter))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class IssueReporterImpl : IIssueReporter
    {
        /// <summary>
        /// Each of the seven analysis kinds has its own fixed group id. Any other kind yields
        /// Guid.Empty, which then goes out on the events unchanged.
        /// </summary>
        private Guid ToGroupId(NativeRecord8F.ModuleKind moduleType) => moduleType switch
        {
            NativeRecord8F.ModuleKind.DT_AnalyseHeating => new Guid("B16BDC21-4D0E-4D09-B8D7-DD6428FC78B1"),
            NativeRecord8F.ModuleKind.DT_Analyse_TW => new Guid("508F97D0-16B3-461F-A1A1-27C1D4AAF597"),
            NativeRecord8F.ModuleKind.DT_Analyse_AW => new Guid("5C1C8E22-B338-40BB-95DA-1042254E8052"),
            NativeRecord8F.ModuleKind.DT_AnalyseVentilation => new Guid("9E3E7915-0668-410C-AD1D-3BEF29810F0A"),
            NativeRecord8F.ModuleKind.DT_AnalyseGas => new Guid("75BC91AF-F0C8-4D2A-9948-DF69B0B0D7F2"),
            NativeRecord8F.ModuleKind.DT_AnalyseCooling => new Guid("32715F9B-8D0B-4C2D-9B9A-EC32A6B9B83F"),
            NativeRecord8F.ModuleKind.DT_AnalyseSprinkler => new Guid("4B02A155-5EAB-4CCE-BB69-D30E2C4275F2"),
            _ => Guid.Empty
        };

        /// <summary>
        /// The codes match the keys ModuleType.TryGetModuleTypeFromDiscipline accepts, so a change
        /// here must be made there too.
        /// </summary>
        private string ToDiscipline(NativeRecord8F.ModuleKind moduleType) => moduleType switch
        {
            NativeRecord8F.ModuleKind.DT_AnalyseHeating => "H",
            NativeRecord8F.ModuleKind.DT_Analyse_TW => "TW",
            NativeRecord8F.ModuleKind.DT_Analyse_AW => "AW",
            NativeRecord8F.ModuleKind.DT_AnalyseVentilation => "L",
            NativeRecord8F.ModuleKind.DT_AnalyseGas => "G",
            NativeRecord8F.ModuleKind.DT_AnalyseCooling => "K",
            NativeRecord8F.ModuleKind.DT_AnalyseSprinkler => "B",
            _ => string.Empty
        };

        /// <summary>
        /// Raised again on every report, with no record of earlier registrations, so subscribers
        /// must tolerate repeats of the same group.
        /// </summary>
        private void EnsureGroupRegistered(NativeRecord8F.ModuleKind moduleType)
        {
            var e = new IssueGroupRegisteredEventArgs();
            e.GroupId = ToGroupId(moduleType);
            e.GroupDisplayName = GetGroupDisplayName(moduleType);
            e.Disciplines = new[] { ToDiscipline(moduleType) };
            IssueGroupRegistered?.Invoke(this, e);
        }

        public virtual event EventHandler<IssuesInvalidatedEventArgs>? IssuesInvalidated;
        public virtual event EventHandler<IssuesReportedEventArgs>? IssuesReported;
        public virtual event EventHandler<IssueGroupRegisteredEventArgs>? IssueGroupRegistered;

        public void InvalidateIssues(NativeRecord8F.ModuleKind moduleType, string[] filterLabels)
        {
            // Null state and type filters leave those properties of the event arguments unset.
            InvalidateIssues(moduleType, filterLabels, null, null);
        }

        public void InvalidateIssues(NativeRecord8F.ModuleKind moduleType, string[] filterLabels,
                                     int[] filterIssueStates, int[] filterIssueTypes)
        {
            var e = new IssuesInvalidatedEventArgs();
            e.GroupId = ToGroupId(moduleType);
            // Each filter array is copied, so the caller may reuse or change its array after the
            // event. A null filter stays unset.
            if (filterLabels != null)
            {
                e.FilterLabels = new string[filterLabels.GetLength(0)];
                filterLabels.CopyTo(e.FilterLabels, 0);
            }
            if (filterIssueStates != null)
            {
                e.FilterIssueStates = new IssueState[filterIssueStates.GetLength(0)];
                // CopyTo turns each integer into the enum value with the same number.
                filterIssueStates.CopyTo(e.FilterIssueStates, 0);
            }
            if (filterIssueTypes != null)
            {
                e.FilterIssueTypes = new IssueType[filterIssueTypes.GetLength(0)];
                filterIssueTypes.CopyTo(e.FilterIssueTypes, 0);
            }

            IssuesInvalidated?.Invoke(this, e);
        }

        public void ReportIssues(NativeRecord8F.ModuleKind moduleType, List<IssueReport> reports)
        {
            // Registration comes first, so a listener that creates the group on that event has it
            // before the issues arrive. The list itself is passed on, not copied.
            EnsureGroupRegistered(moduleType);

            var e = new IssuesReportedEventArgs();
            e.GroupId = ToGroupId(moduleType);
            e.Issues = reports;

            IssuesReported?.Invoke(this, e);
        }
    }
}
