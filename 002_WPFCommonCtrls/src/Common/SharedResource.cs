/*
 * Holds the "Purchased" caption that both item types return as PurchasedText.
 */
using System.Windows;

namespace WPFCommonCtrls.Common
{
	public class SharedResource
	{
		public SharedResource()
		{ }

		public static string sPurchased = "Purchased";
	}
}
