/*
 * Carries the KnifeType value passed to the constructor, stored in a public field.
 */
using UnityEngine;

public class KnifeChangedEvent
{
	public KnifeType Type;

	public KnifeChangedEvent(KnifeType type)
	{
		Type = type;
	}
}
