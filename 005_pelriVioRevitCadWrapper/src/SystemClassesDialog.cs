/*
 * After the user confirms, renames the MEP system type attached to each system class by calling
 * SystemTypeManager.
 */
using Autodesk.Revit.DB;
using pelriVio.Core.Localization;
using pelriVio.Revit.Common.LayerFramework;
using System.Windows;

namespace pelriVio.Revit.CadWrapper
{
    public static class SystemClassesDialog
    {
        public static bool OnRenameSystemTypes(Document doc, out bool modified)
        {
            modified = false;

            string question = i18n._TR("Alle an die Medien zugewiesene Systemtypen werden gemäß der Konfiguration umbenannt. Wollen Sie fortfahren?");
            // Only a "No" answer returns false, and modified stays false in that case.
            if (MessageBoxResult.No == MessageBox.Show(question, i18n._TR("Warnung"), MessageBoxButton.YesNo, MessageBoxImage.Question))
                return false;

            var systemClasses = SystemClassManager.Instance.GetTempRecordList();
            foreach (var cls in systemClasses)
            {
                // Classes with no assigned system type are skipped.
                if (cls.MepSystemType == null)
                    continue;

                // modified becomes true if any one rename reports a change.
                if (SystemTypeManager.RenameSystemTypeBySystemClass(doc, cls.MepSystemType, cls))
                    modified = true;
            }
            return true;
        }
    }
}
