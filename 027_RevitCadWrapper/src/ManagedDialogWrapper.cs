/*
 * Wraps an unsafe dlg pointer in a managed object.
 */
namespace RevitCadWrapper
{
    public class ManagedDialogWrapper
    {
        public unsafe dlg* m_dlg;

        public unsafe ManagedDialogWrapper(dlg* dlg)
        {
            // Stores the pointer as given, without a null check.
            m_dlg = dlg;
        }



    }
}
