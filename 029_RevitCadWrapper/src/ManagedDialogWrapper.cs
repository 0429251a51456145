/*
 * Carries an unmanaged DLGEx pointer, stored unchanged, through managed code.
 */
namespace RevitCadWrapper
{
    public unsafe class ManagedDialogWrapper
    {
        public ManagedDialogWrapper(DLGEx* dlg)
        {
            m_dlg = dlg;
        }
        /// <summary>
        /// This class never frees the pointed-to dialog.
        /// </summary>
        public DLGEx* m_dlg;
    }
}
