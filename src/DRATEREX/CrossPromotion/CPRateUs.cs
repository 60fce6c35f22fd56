/*
 * Passes a caller-supplied URL straight to Unity's Application.OpenURL, with no other logic.
 */
namespace DRATEREX.CrossPromotion
{
	using UnityEngine;

	public class CPRateUs
	{
		public CPRateUs ()
		{
		}
		
		public static void ShowRateUsPopup (string url)
		{
			Application.OpenURL (url);

		}
	}
}
