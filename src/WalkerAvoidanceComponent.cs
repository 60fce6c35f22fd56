/*
 * Holds walker avoidance data: the blocking agent and obstacle transforms and the stopping and
 * avoiding flags, all observable, plus a detection distance and the time limits for avoiding and
 * stopping.
 */
using AlphaECS.Unity;
using SubjectNerd.Utilities;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UniRx;

public class WalkerAvoidanceComponent : ComponentBehaviour
{
    public TransformReactiveProperty BlockAgent;
    public TransformReactiveProperty BlockObstacle;
    public BoolReactiveProperty IsStopping;
    public BoolReactiveProperty IsAvoiding;
    public float DetectionDistance = 1.5f;
    public float AvoidingTimeLimit = 2f;
    public float StoppingTimeLimit = 2.5f;
}
