/*
 * Declares the callback signature that receives a state object and a timed-out flag.
 */
namespace pelriVio.Revit.CadConnector
{
    internal delegate void AcadStartEventHandlerDelegate(object stateInfo, bool timedOut);
}
