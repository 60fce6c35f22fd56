/*
 * Carries one BarbecueToolType value, set by the constructor and kept in a writable public field.
 */
using UnityEngine;

public class BBQToolChangedEvent
{
    public BBQToolChangedEvent(BarbecueToolType toolType)
    {
        ToolType = toolType;
    }
    
    public BarbecueToolType ToolType;
}
