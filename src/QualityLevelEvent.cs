/*
 * Carries one int Level value, taken from the constructor argument.
 */
using UnityEngine;

public class QualityLevelEvent
{
	public int Level;

	public QualityLevelEvent(int level)
	{
		Level = level;
	}
}
