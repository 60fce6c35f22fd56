/*
 * Moves the scene's directional light whenever the camera switches to a new target. One frame
 * after the camera entity is ready, it watches that entity's CameraTarget. It then finds a
 * LightTarget whose tag flags include the target's type and asks that light target's delegate for
 * a sequence. The previous Sequence is passed back in so the delegate can work from it.
 */
using System;
using System.Linq;
using AlphaECS;
using AlphaECS.Unity;
using DG.Tweening;
using UniRx;
using UnityEngine;
using Zenject;

public class LightTransitionSystem : SystemBehaviour
{
    [Inject]
    StreamSystem StreamSystem { get; set; }

    public EntityBehaviour DirectionalLight;

    IGroup LightTargets;

    Sequence Sequence;

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);

        LightTargets = CreateGroup(typeof(LightTarget));
    }

    public override void OnEnable()
    {
        base.OnEnable();

        StreamSystem.CameraReady.DelayFrame(1).Subscribe(
            entity =>
            {
                var cameraComponent = entity.GetComponent<CameraComponent>();
                // Set only once a sequence has been requested, so a target with no matching light
                // target never becomes the previous one.
                CameraTarget previousCameraTarget = null;

                cameraComponent.CameraTarget.DistinctUntilChanged().Subscribe(target => 
                {
                    // A stage with no matching camera target sets none; the light stays.
                    if (target == previousCameraTarget || target == null)
                    {
                        return;
                    }

                    // When several light targets include the tag, the first one in group order
                    // wins.
                    var lightTargetEntity = LightTargets.Entities.Where(e => e.GetComponent<LightTarget>().CameraTargetTag.Contains(target.Type)).FirstOrDefault();

                    if (lightTargetEntity == null)
                    {
                        return;
                    }

                    var lightTarget = lightTargetEntity.GetComponent<LightTarget>();
                    // Adds the camera target's delay and duration onto the light target's own
                    // options, leaving both targets' settings as they are.
                    var options = new SequenceOptions { Delay = lightTarget.SequenceOptions.Delay + target.SequenceOptions.Delay,
                                                        Duration = lightTarget.SequenceOptions.Duration + target.SequenceOptions.Duration,
                                                        EaseType = target.SequenceOptions.EaseType };
                    Sequence = lightTarget.SequenceDelegate.GetSequence(this, Sequence, DirectionalLight.Entity, lightTargetEntity, options);
                    previousCameraTarget = target;

                }).AddTo(Disposer).AddTo(cameraComponent.Disposer);


            }).AddTo(Disposer);
    }
}

public static class EnumExtensions
{
    /// <summary>
    /// Returns true when the bit at position layer is set in value. For value 5 (binary 101) and
    /// layer 2, 5 | 4 is 5, so the result is true. For layer 1, 5 | 2 is 7, so the result is false.
    /// </summary>
    public static bool Contains(this Enum value, Enum layer)
    {
        return Convert.ToInt32(value) == (Convert.ToInt32(value) | 1 << Convert.ToInt32(layer));
    }

}
