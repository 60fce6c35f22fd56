/*
 * Builds a camera cut hidden behind a fade. The mask fades to opaque, the nested camera jumps to
 * the target's position, rotation and zoom while hidden, a pause follows, and then the mask fades
 * back out. The duration is split 10/80/10: with Duration 2, that is 0.2 s out, a 1.6 s hold and
 * 0.2 s in. After a warning it returns null if the target lacks the VFX component or nested
 * camera, or the data lacks a camera target.
 */
using AlphaECS;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(menuName = "Camera Sequence/Fade With Pause Camera Sequence")]
public class FadeWithPauseCameraSequence : CameraSequence {
  public override Sequence GetSequence( ISystem system, Sequence sequencer, IEntity sequenceTarget, IEntity sequenceData, SequenceOptions options ) {
    if ( sequenceTarget.HasComponent<CameraVFXComponent>() == false ) {
      Debug.LogWarning( "No fade component found for transition " + name );
      return null;
    }

    if ( sequenceTarget.HasComponent<NestedCamera>() == false ) {
      Debug.LogWarning( "No nested camera found for transition " + name );
      return null;
    }

    if ( sequenceData.HasComponent<CameraTarget>() == false ) {
      Debug.LogWarning( "No camera target found for sequence " + name );
      return null;
    }

    var fxComponent = sequenceTarget.GetComponent<CameraVFXComponent>();
    var nestedCamera = sequenceTarget.GetComponent<NestedCamera>();
    var cameraTarget = sequenceData.GetComponent<CameraTarget>();

    // The mask catches raycasts while the transition runs, so clicks on UI behind it are blocked;
    // the fade-in's completion turns this off again.
    fxComponent.CameraMask.raycastTarget = true;
    var fadeOut = fxComponent.CameraMask.DOFade( 1f, options.Duration * .1f );

    var delay = options.Duration * .8f;
    // Tweens a throwaway local float to zero over the hold time, which gives the sequence a timed
    // pause.
    var hold = DOTween.To( () => delay, x => delay = x, 0f, delay );
    var fadeIn = fxComponent.CameraMask.DOFade( 0f, options.Duration * .1f );

    // The camera moves only after the mask is fully opaque, so the jump is never seen.
    fadeOut.OnComplete( () => {
      nestedCamera.TranslationTransform.position = cameraTarget.TargetTransform.position;
      nestedCamera.RotationTransform.localRotation = cameraTarget.TargetTransform.rotation;
      nestedCamera.ZoomTransform.localPosition = new Vector3( 0, 0, cameraTarget.Zoom );
    } );

    fadeIn.OnComplete( () => { fxComponent.CameraMask.raycastTarget = false; } );

    var sequence = DOTween.Sequence();
    sequence.Append( fadeOut ).Append( hold ).Append( fadeIn );
    sequence.SetDelay( options.Delay );

    return sequence;
  }
}
