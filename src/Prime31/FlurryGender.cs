/*
 * Defines three gender choices: Male, Female and Unknown.
 */
using UnityEngine;


namespace Prime31
{
	public enum FlurryGender
	{
		/// <summary>
		/// Implicit values: Male is 0, Female 1, Unknown 2.
		/// </summary>
		Male,
		Female,
		Unknown
	}
}
