/*
 * Holds static, assembly-wide slots for step buttons, an HwndSource for Win32 hosting, and a raw
 * wrapper pointer the garbage collector does not track.
 */
using System.Windows;
using System.Windows.Interop;

using WPFCommonCtrls.Batch;

namespace BatchStepButtons
{
	internal class Globals
	{
		////////////////////////////////////////////////////////////////
		//																//
		//			  グローバル変数の宣言								//
		//																//
		////////////////////////////////////////////////////////////////
		public static HwndSource gHwndSource;
		public static StepButtons gStepButtons;
		public static unsafe CBatchStepButtonsWrapper* gBatchStepButtonsWrapper;
	}
}
