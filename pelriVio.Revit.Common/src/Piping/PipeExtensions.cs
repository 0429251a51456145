using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;

namespace pelriVio.Revit.Common.Piping;

public static class PipeExtensions
{
    /// <summary>
    /// The insulation hosted by the pipe, if it has one.
    /// </summary>
    public static bool TryGetInsulation(this Pipe pipe, out PipeInsulation insulation)
    {
        insulation = new FilteredElementCollector(pipe.Document)
            .OfClass(typeof(PipeInsulation))
            .Cast<PipeInsulation>()
            .FirstOrDefault(i => i.HostElementId == pipe.Id);
        return insulation != null;
    }
}
