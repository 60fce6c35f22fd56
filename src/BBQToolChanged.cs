using UnityEngine;

/// <summary>
/// Carries the barbecue tool just put out.
/// </summary>
public class BBQToolChanged
{
    public Transform Tool;

    public BBQToolChanged(Transform tool)
    {
        Tool = tool;
    }
}
