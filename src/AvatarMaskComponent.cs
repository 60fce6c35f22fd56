/*
 * Component that attaches one AvatarMask asset to an entity.
 */
using UnityEngine;
using AlphaECS.Unity;

public class AvatarMaskComponent : ComponentBehaviour
{
    public AvatarMask AvatarMask;
}
