/*
 * Empty component with no fields; it carries no data.
 */
using AlphaECS.Unity;

using SubjectNerd.Utilities;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UniRx;

public class ConfirmBuyButtonComponent : ComponentBehaviour {

}
