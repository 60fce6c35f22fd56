/*
 * Pasta package state: a reactive opened flag, the pasta object, closed and opened models, a spawn
 * count and a ranged spawn interval.
 */
using AlphaECS.Unity;
using UnityEngine;
using UniRx;
using UnityEngine.UI;

using UniRx.Triggers;

public class PastaPackageComponent : ComponentBehaviour
{
	public BoolReactiveProperty IsOpened = new BoolReactiveProperty();
	public GameObject Pasta;
	public Transform ClosedModel;
	public Transform OpenedModel;

    public int SpawnNum;
    public RangedFloat SpawnInterval;
}
