using Autodesk.Revit.DB;

internal partial class LabelUpdater
{
    /// <summary>
    /// Tells the engine which elements changed, so it updates their labels.
    /// </summary>
    public void Execute(UpdaterData data)
    {
        Module1.OnElementsModified(data.GetDocument(), data.GetModifiedElementIds());
    }
}
