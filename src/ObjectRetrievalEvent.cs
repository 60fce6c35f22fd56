/*
 * Declares three classes that each carry a Collider. ObjectRetrievalEvent also holds a
 * CameraTargetTag. Each class fills its public fields from its constructor arguments, and none
 * checks for null.
 */
using UnityEngine;

public class ObjectRetrievalCompleted
{
	public Collider Collider;
	public ObjectRetrievalCompleted(Collider collider)
	{
		Collider = collider;
	}
}

public class ObjectRetrievalEvent
{
	public Collider Collider;
	public CameraTargetTag CameraTag;
	public ObjectRetrievalEvent(Collider col, CameraTargetTag tag)
	{
		Collider = col;
		CameraTag = tag;
	}
}

public class ObjectRetrievalStarted
{
	public Collider Collider;
	public ObjectRetrievalStarted(Collider collider)
	{
		Collider = collider;
	}
}
