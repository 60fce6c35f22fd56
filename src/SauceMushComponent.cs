/*
 * Holds an integer identity, top and bottom joint transforms, and a reactive selection flag.
 */
using UnityEngine;
using UniRx;
using AlphaECS.Unity;

public class SauceMushComponent : ComponentBehaviour {

    public int Identity;

    public Transform TopJoint;
    public Transform BottomJoint;

    public BoolReactiveProperty IsSelected = new BoolReactiveProperty();
}
