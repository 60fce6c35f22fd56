/*
 * Attaches a single CameraTargetTag to an object.
 */
using UnityEngine;
using UnityEngine.Events;
using AlphaECS.Unity;
using UniRx;
using SubjectNerd.Utilities;

public class CameraTagComponent : ComponentBehaviour {

    public CameraTargetTag Tag;
}
