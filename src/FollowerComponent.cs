/*
 * Every frame, copies the target's world position and rotation onto this object; nothing happens
 * while no target is set.
 */
using UnityEngine;

public class FollowerComponent : MonoBehaviour
{
    public GameObject Target;

    void Update()
    {
        if (this.Target != null)
        {
            this.transform.position = this.Target.transform.position;
            this.transform.rotation = this.Target.transform.rotation;
        }
    }
}
