/*
 * Holds static, assembly-wide slots for a tokenizer control, an HwndSource for Win32 hosting, and
 * a raw wrapper pointer that stays null until set.
 */
using System.Windows;
using System.Windows.Interop;

using WPFCommonCtrls.Common;

namespace TokenizerControlWrapper
{
	internal class Globals
	{
		////////////////////////////////////////////////////////////////
		//																//
		//			  グローバル変数の宣言								//
		//																//
		////////////////////////////////////////////////////////////////
		public static HwndSource gHwndSource;
		public static TokenizerControl gTokenizerControl;
		public static unsafe CTokenizerControlWrapper* gTokenizerControlWrapper;
	}
}
