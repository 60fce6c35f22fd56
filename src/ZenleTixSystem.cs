/*
 * Positions an animated character at camera-dependent anchors and switches its animator bools to
 * match. CombineLatest pairs the latest camera entity with the latest ZenleTix entity, so a new
 * entity on either side sets up the pairing again. Within each pairing, changes to
 * CurrentAnimationAnchor move the animator and swap which trigger bool is on, and a null anchor
 * falls back to Default. Camera target changes pick a random anchor while transitioning to one
 * target type. For most other targets, the anchor is cleared once the camera reaches Idle. The
 * pairing's lastTrigger is shared by both handlers through the closure.
 */
using AlphaECS;
using AlphaECS.Unity;
using UniRx;
using UnityEngine;
using System.Linq;
using Zenject;

public class ZenleTixSystem : SystemBehaviour
{
    [Inject] public CameraEntities CameraGroup;

    IGroup ZenleTixGroup;

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);
        ZenleTixGroup = CreateGroup(typeof(ZenleTixComponent), typeof(Animator));
    }

    public override void OnEnable()
    {
        base.OnEnable();

        CameraGroup.OnAdd().CombineLatest(ZenleTixGroup.OnAdd(), (cameraEntity, entity) =>
            {
                var ZenleTix = entity.GetComponent<ZenleTixComponent>();
                var animator = entity.GetComponent<Animator>();

                var camera = cameraEntity.GetComponent<CameraComponent>();
                // Holds the bool most recently turned on by an anchor, so the next anchor change
                // can turn it off.
                string lastTrigger = string.Empty; 

                ZenleTix.CurrentAnimationAnchor.DistinctUntilChanged().Subscribe(anchor =>
                {
                    if (anchor == null || anchor.Anchor == null)
                    {
                        // A null anchor, or one without a transform, snaps to the default pose,
                        // turns the default bool on and turns off the last anchor bool.
                        animator.transform.position = ZenleTix.Default.Anchor.position;
                        animator.transform.rotation = ZenleTix.Default.Anchor.rotation;
                        animator.SetBool(ZenleTix.Default.Trigger, true);

                        if(lastTrigger != null && !lastTrigger.Equals(string.Empty))
                        {
                            animator.SetBool(lastTrigger, false);
                        }
                    }
                    else
                    {
                        animator.transform.position = anchor.Anchor.position;
                        animator.transform.rotation = anchor.Anchor.rotation;
                        // The previous anchor trigger is cleared first, so moving from one
                        // anchor straight to another leaves only the new bool true.
                        animator.SetBool(ZenleTix.Default.Trigger, false);
                        if(lastTrigger != null && !lastTrigger.Equals(string.Empty))
                        {
                            animator.SetBool(lastTrigger, false);
                        }
                        animator.SetBool(anchor.Trigger, true);

                        lastTrigger = anchor.Trigger;
                    }
                }).AddTo(Disposer).AddTo(ZenleTix.Disposer);

                // Pairwise emits only from the second distinct target onward, giving access to the
                // previous target's position.
                camera.CameraTarget.DistinctUntilChanged().Pairwise().Subscribe(pair =>
                {
                    if (camera.State.Value == CameraState.Transitioning && camera.CameraTarget.Value.Type == CameraTargetTag.Agnes)
                    {
                        // Only agnes has anchor points
                        var anchors = ZenleTix.AnimationAnchors;

                        if (pair.Previous != null && ZenleTix.AnimationAnchors.Count > 1)
                        {
                            // Remove the one nearest to the previous position
                            Vector3 originPosition = pair.Previous.TargetTransform.position;
                            // Skipping the anchor nearest the previous camera target keeps the
                            // character from standing where the camera just was; a single anchor
                            // is kept, so the random pick always has one.
                            anchors = ZenleTix.AnimationAnchors.OrderBy(a => Vector3.Distance(a.Anchor.position, originPosition)).Skip(1).ToList();
                        }

                        // Random.Range on ints excludes the upper bound. For example, with 4
                        // anchors and a previous target, 3 remain and the index is 0 to 2.
                        ZenleTix.CurrentAnimationAnchor.Value = anchors[Random.Range(0, anchors.Count())];
                    }
                    else if (camera.CameraTarget.Value.Type != CameraTargetTag.MichelinAward)
                    {
                        // Each such change adds a new subscription. TakeWhile ends it at the first
                        // state change seen after the anchor becomes null, and Where clears the
                        // anchor only when the camera reaches Idle.
                        camera.State.DistinctUntilChanged().TakeWhile(_ => ZenleTix.CurrentAnimationAnchor.Value != null).Where(s => s == CameraState.Idle).Subscribe(_ =>{
                            ZenleTix.CurrentAnimationAnchor.Value = null;
                        }).AddTo(Disposer).AddTo(ZenleTix.Disposer);
                    }
                }).AddTo(Disposer).AddTo(ZenleTix.Disposer);

                // The selector runs only for its side effects, and the empty Subscribe keeps the
                // combined stream active.
                return true;
            }).Subscribe().AddTo(Disposer);
    }
}
