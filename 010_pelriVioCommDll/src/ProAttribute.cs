/*
 * Wraps a native CProAttBase pointer in a disposable managed object that never owns it. The Name
 * property builds a managed string from the characters that Module1.hs returns for that pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace pelriVio.CommDll
{
    [Obsolete("Use TreeNode instead!")]
    public class ProAttribute : IDisposable
    {
        private unsafe CProAttBase* pimpl_;
        private bool owner_;

        /// <summary>
        /// The caller keeps responsibility for attr's lifetime, because owner_ is fixed to false
        /// here.
        /// </summary>
        public unsafe ProAttribute(CProAttBase* attr)
        {
            pimpl_ = attr;
            owner_ = false;
        }

        private void ReleaseNative()
        {
        }

        public unsafe string Name
        {
            get
            {
                string t = new string(Module1.hs((ATL.s*)pimpl_));

                // Keeps this wrapper reachable until the native read above has returned.
                GC.KeepAlive((object)this);

                return t;
            }
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                ReleaseNative();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize((object)this);
        }
    }
}
