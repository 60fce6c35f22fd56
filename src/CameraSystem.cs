using System.Linq;
using AlphaECS;
using AlphaECS.Unity;
using DG.Tweening;
using UniRx;
using Zenject;

/// <summary>
/// Moves each camera to its CameraTarget: State goes Transitioning, the target's CameraSequence (or
/// the override for the target it comes from) runs, and State goes Idle when it completes.
/// </summary>
public class CameraSystem : SystemBehaviour
{
    [Inject]
    CameraEntities CameraEntities { get; set; }

    public override void OnEnable()
    {
        base.OnEnable();

        CameraEntities.OnAdd().Subscribe(entity =>
        {
            var cameraComponent = entity.GetComponent<CameraComponent>();
            CameraTarget previousTarget = null;
            SequenceOptions previousOptions = null;
            Sequence sequencer = null;

            // Every notification starts a move, so a target set again with force is moved to again.
            cameraComponent.CameraTarget.Where(target => target != null).Subscribe(target =>
            {
                var cameraOverride = target.Overrides.FirstOrDefault(o => o.Target != null && o.Target == previousTarget);
                var sequenceDelegate = cameraOverride != null ? cameraOverride.Delegate : target.SequenceDelegate;
                var options = cameraOverride != null ? cameraOverride.Options : target.SequenceOptions;

                // A move still running stops where it is, unless its options complete it.
                if (sequencer != null) sequencer.Kill(previousOptions.CompleteOnKill);

                cameraComponent.State.Value = CameraState.Transitioning;
                var current = sequencer = DOTween.Sequence();
                var sequence = sequenceDelegate.GetSequence(this, current, entity, target.GetComponent<EntityBehaviour>().Entity, options);
                if (sequence != null) current.Append(sequence);
                current.OnComplete(() =>
                {
                    if (sequencer == current) cameraComponent.State.Value = CameraState.Idle;
                });

                previousTarget = target;
                previousOptions = options;
            }).AddTo(Disposer).AddTo(cameraComponent.Disposer);
        }).AddTo(Disposer);
    }
}
