/*
 * Holds a single DataProxy reference, stored in the field named Preference.
 */
using AlphaECS.Unity;

using SubjectNerd.Utilities;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UniRx;

public class DataProxyComponent : ComponentBehaviour {

    public DataProxy Preference;
}
