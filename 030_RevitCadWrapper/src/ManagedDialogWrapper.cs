/*
 * Wraps a raw unmanaged DialogWrapper pointer in a managed object.
 */
namespace RevitCadWrapper
{
    public class ManagedDialogWrapper
    {
        public unsafe DialogWrapper* m_dlg;
        public unsafe ManagedDialogWrapper(DialogWrapper* dlg)
        {
            // The pointer is stored as given, null included.
            m_dlg = dlg;
        }
    }
}
