/*
 * Keeps static, assembly-wide references to an action list box, an HwndSource for hosting WPF
 * content in Win32 windows, and a native wrapper pointer.
 */
using System.Windows;
using System.Windows.Interop;

using WPFCommonCtrls.Batch;


namespace BatchActionListBox
{
	internal class Globals
	{
		////////////////////////////////////////////////////////////////
		//																//
		//			  グローバル変数の宣言								//
		//																//
		////////////////////////////////////////////////////////////////
		public static HwndSource gHwndSource;
		public static ActionListBox gActionListBox;
		public static unsafe CBatchActionListBoxWrapper* gActionListBoxWrapper;
	}
}
