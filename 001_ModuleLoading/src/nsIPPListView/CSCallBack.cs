/*
 * Keeps a raw pointer to the native list view wrapper and clears it on release or disposal, never
 * freeing the native object itself.
 */
using System;
using System.Runtime.InteropServices;

namespace nsIPPListView
{
	////////////////////////////////////////////////////////////////
	//																//
	//			  C# -> C++へのコールバック							//
	//																//
	////////////////////////////////////////////////////////////////

	internal class CSCallBack : IDisposable
	{
		////////////////////////////////////////////////////////////////
		//																//
		//			  コンストラクタ									//
		//																//
		////////////////////////////////////////////////////////////////

		public unsafe CSCallBack(CIPPListViewWrapper* pWrapper)
		{
			// Stored as given with no check; passing null leaves the object in the same state as
			// after ReleaseWrapper.
			m_IPPListViewWrapper = pWrapper;
		}

		////////////////////////////////////////////////////////////////
		//																//
		//			  変数(メンバー変数)宣言							//
		//																//
		////////////////////////////////////////////////////////////////

		private unsafe CIPPListViewWrapper* m_IPPListViewWrapper;	// IPPListViewWrapperのポインタ

		private unsafe void ReleaseWrapper()
		{
			m_IPPListViewWrapper = null;
		}

		////////////////////////////////////////////////////////////////
		//																//
		//			  Dispose関連処理									//
		//																//
		////////////////////////////////////////////////////////////////

		unsafe protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// With disposing false nothing is cleared, so only the public Dispose path drops the
			// pointer.
			if (disposing)
			{
				m_IPPListViewWrapper = null;
			}
		}

		public void Dispose()
		{
			// Repeated calls are harmless because disposal only writes null again.
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
