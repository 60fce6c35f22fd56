/*
 * Holds the pour point; loads data saved under the old name Point.
 */
using AlphaECS.Unity;
using UnityEngine;
using UnityEngine.Serialization;

public class PourItemComponent : ComponentBehaviour
{
    [FormerlySerializedAs("Point")]
    public Transform PourPoint;
}
