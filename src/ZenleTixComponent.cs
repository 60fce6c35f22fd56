/*
 * Holds an observable current animation anchor, a default anchor and a list of anchors. Each
 * AnimationAnchor pairs a transform with a trigger name, and AnimationAnchorReactiveProperty is
 * its serializable reactive wrapper, so the current anchor can be stored and observed.
 */
using System;
using System.Collections.Generic;
using AlphaECS.Unity;
using UnityEngine;
using UnityEngine.Events;
using UniRx;
using SubjectNerd.Utilities;
public class ZenleTixComponent : ComponentBehaviour {
    
    public AnimationAnchorReactiveProperty CurrentAnimationAnchor;

    
    public AnimationAnchor Default;
    public List<AnimationAnchor> AnimationAnchors;
}
[Serializable]
public class AnimationAnchorReactiveProperty : ReactiveProperty<AnimationAnchor>
{
    public AnimationAnchorReactiveProperty()
    {
    }

    public AnimationAnchorReactiveProperty(AnimationAnchor initialValue) : base(initialValue)
    {
    }
}

[Serializable]
public class AnimationAnchor
{
    public Transform Anchor;
    public string Trigger;
}
