/*
 * Picks a resolution for a Revit failure message by choosing the first supported type it offers
 * from a fixed preference list and making that type current; returns false when none applies.
 */
using System.Linq;
using Autodesk.Revit.DB;

namespace pelriVio.Revit.CadWrapper
{
  public static class FailureMessageAccessorExtensions
  {
    public static bool TryToFindResolution(this FailureMessageAccessor failureMessageAccessor)
    {
      if (!failureMessageAccessor.HasResolutions())
      {
        return false;
      }

      // The array order is the priority, so MoveElements wins over DeleteElements when both are
      // offered.
      var resolutionTypes = new[]
      {
        FailureResolutionType.MoveElements,
        FailureResolutionType.SetValue,
        FailureResolutionType.FixElements,
        FailureResolutionType.UnlockConstraints,
        FailureResolutionType.ShowElements,
        FailureResolutionType.CreateElements,
        FailureResolutionType.DeleteElements,
        FailureResolutionType.DetachElements,
      };

      var resolutionFound = resolutionTypes.FirstOrDefault(failureMessageAccessor.HasResolutionOfType);

      if (resolutionFound == FailureResolutionType.Invalid)
      {
        return false;
      }

      // The message is changed only after a match, so a false result leaves it untouched.
      failureMessageAccessor.SetCurrentResolutionType(resolutionFound);
      return true;
    }
  }
}
