/*
 * Wraps a native CProNodeBase pointer, either owning it or only borrowing it, and exposes its Name
 * as a managed string. Dispose() runs DestroyNative. That method acts only for an owning wrapper
 * with a non-null pointer: it passes the node to Module1.je and then to Module1.delete.
 */
using System;
using System.Runtime.InteropServices;

namespace pelriVio.CommDll
{
    [Obsolete("Use TreeNode instead!")]
    public class ProNode : IDisposable
    {
        private unsafe CProNodeBase* pimpl_;
        private bool owner_;

        public unsafe ProNode(CProNodeBase* node, [MarshalAs(UnmanagedType.U1)] bool owner)
        {
            pimpl_ = node;
            owner_ = owner;
        }

        /// <summary>
        /// This non-owning form means disposing leaves the native node untouched.
        /// </summary>
        public unsafe ProNode(CProNodeBase* node)
        {
            pimpl_ = node;
            owner_ = false;
        }

        private unsafe void DestroyNative()
        {
            if (owner_)
            {
                CProNodeBase* ptr = pimpl_;
                if (ptr != null)
                {
                    Module1.je(ptr);
                    Module1.delete((void*)ptr, 120ul);
                    // Clearing pimpl_ makes a repeated Dispose skip the delete instead of freeing
                    // the same node twice.
                    pimpl_ = null;
                }
            }

            GC.KeepAlive((object)this);
        }

        public unsafe string Name
        {
            get
            {
                string t = new string(Module1.hs((ATL.s*)pimpl_));

                GC.KeepAlive((object)this);

                return t;
            }
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                DestroyNative();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize((object)this);
        }
    }
}
