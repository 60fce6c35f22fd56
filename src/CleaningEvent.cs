/*
 * Carries one bool, IsFinished, set by the constructor and writable afterward.
 */
using UnityEngine;

public class CleaningEvent
{
    public bool IsFinished;
    public CleaningEvent (bool isFinished)
    {
        IsFinished = isFinished;
    }
}
