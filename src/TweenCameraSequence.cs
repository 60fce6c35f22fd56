/*
 * Moves the nested camera to a camera target over options.Duration. Position, local rotation and
 * zoom distance tween together with in-out cubic easing after options.Delay. If either required
 * component is missing, it logs a warning and returns null.
 */
using AlphaECS;
using DG.Tweening;
using UnityEngine;

[CreateAssetMenu(menuName = "Camera Sequence/Tween Camera Sequence")]
public class TweenCameraSequence : CameraSequence {
  public override Sequence GetSequence( ISystem system, Sequence sequencer, IEntity sequenceTarget, IEntity sequenceData, SequenceOptions options ) {
    if ( sequenceTarget.HasComponent<NestedCamera>() == false ) {
      Debug.LogWarning( "No nested camera found for sequence " + name );
      return null;
    }

    if ( sequenceData.HasComponent<CameraTarget>() == false ) {
      Debug.LogWarning( "No camera target found for sequence " + name );
      return null;
    }

    var nestedCamera = sequenceTarget.GetComponent<NestedCamera>();
    var cameraTarget = sequenceData.GetComponent<CameraTarget>();

    // End values are read now, so later changes to the target do not affect a tween that is
    // already running.
    var tween1 = nestedCamera.TranslationTransform.DOMove( cameraTarget.TargetTransform.position, options.Duration ).SetEase( Ease.InOutCubic );
    var tween2 = nestedCamera.RotationTransform.DOLocalRotate( cameraTarget.TargetTransform.rotation.eulerAngles, options.Duration ).SetEase( Ease.InOutCubic );
    var tween3 = nestedCamera.ZoomTransform.DOLocalMove( new Vector3( 0, 0, cameraTarget.Zoom ), options.Duration ).SetEase( Ease.InOutCubic );

    var sequence = DOTween.Sequence();
    sequence.Join( tween1 ).Join( tween2 ).Join( tween3 );

    // Killing the outer sequencer also kills this sequence without completing it, so the camera
    // stops where it is instead of jumping to the target.
    sequencer.OnKill( () => sequence.Kill( false ) );
    sequence.SetDelay( options.Delay );

    return sequence;
  }
}
