/*
 * Holds camera effect settings: a mask image, the current effect as an observable value, and the
 * shake and fade timings.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UniRx;
using AlphaECS.Unity;
using SubjectNerd.Utilities;

public class CameraVFXComponent : ComponentBehaviour {
    public Image CameraMask;
    public CameraVFXReactiveProperty VFX = new CameraVFXReactiveProperty();
    public float ShakeDuration = 0.2f;
    public float ShakeStrength = 1f;
    public float FadeDuration = 0.5f;
}
