/*
 * Carries a DecorationObjectComponent target, set through the constructor into a public field.
 */
using AlphaECS;
using UnityEngine;

public class DismissDecorationEvent
{
	public DecorationObjectComponent Target;

	public DismissDecorationEvent(DecorationObjectComponent target)
	{
		Target = target;
	}
}
