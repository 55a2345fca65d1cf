/*
 * Holds static, assembly-wide slots for a script selection list box, an HwndSource for Win32
 * hosting, and a raw wrapper pointer; every slot starts null.
 */
using System.Windows;
using System.Windows.Interop;

using WPFCommonCtrls.Batch;

namespace ScriptSelectionListBoxWrapper
{
	internal class Globals
	{
		////////////////////////////////////////////////////////////////
		//																//
		//			  グローバル変数の宣言								//
		//																//
		////////////////////////////////////////////////////////////////
		public static HwndSource gHwndSource;
		public static ScriptSelectionListBox gScriptSelectionListBox;
		public static unsafe CScriptSelectionListBoxWrapper* gScriptSelectionListBoxWrapper;
	}
}
