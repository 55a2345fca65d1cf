/*
 * Keeps a raw pointer to a caller-supplied wrapper and clears it when the object is disposed or
 * released.
 */
namespace nsIPPListView
{
    using System;
    using System.Runtime.InteropServices;

    internal class CSCallBack : IDisposable
    {
        /// <summary>
        /// Disposal only sets this pointer to null; the object it points to is left untouched.
        /// </summary>
        private unsafe CIPPListViewWrapper* m_IPPListViewWrapper;

        public unsafe CSCallBack(CIPPListViewWrapper* pWrapper)
        { this.m_IPPListViewWrapper = pWrapper; }

        private unsafe void ReleaseWrapper()
        { this.m_IPPListViewWrapper = null; }

        protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Only the explicit Dispose path clears the pointer; a false argument does nothing.
            if (disposing)
            { this.m_IPPListViewWrapper = null; }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
