/*
 * Holds a bread object's observable selection flag, its highlight color, a cut particle prefab,
 * the whole and halved bread objects and a ranged Z offset.
 */
using UnityEngine;
using AlphaECS.Unity;
using UniRx;

public class BreadComponent : ComponentBehaviour {
	public BoolReactiveProperty IsSelected;

    public Color HighlightColor = new Color(1f, 1f, 1f, 1f);
    public GameObject CutBreadParticlePrefab;
    public GameObject FullBread;
    public GameObject UpperHalfBread;
    public GameObject LowerHalfBread;
    public RangedFloat ZOffset;
}
