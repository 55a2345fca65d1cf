/*
 * Holds static, assembly-wide slots for a photo list view, an HwndSource for Win32 hosting, and a
 * raw native wrapper pointer; all start null.
 */
using System.Windows;
using System.Windows.Interop;

using WPFCommonCtrls.Batch;

namespace BatchPhotoListView
{
	internal class Globals
	{
		////////////////////////////////////////////////////////////////
		//																//
		//			  グローバル変数の宣言								//
		//																//
		////////////////////////////////////////////////////////////////
		public static HwndSource gHwndSource;
		public static PhotoListView gPhotoListView;
		public static unsafe CBatchPhotoListViewWrapper* gPhotoListViewWrapper;
	}
}
