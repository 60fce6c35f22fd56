/*
 * Holds a single DevicePerformance value, labeled as the target.
 */
using AlphaECS.Unity;

using SubjectNerd.Utilities;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UniRx;

public class DevicePerformanceComponent : ComponentBehaviour
{
    // Target
    public DevicePerformance Performance;
}
