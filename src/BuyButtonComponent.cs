/*
 * Empty component with no fields; it carries no data of its own.
 */
using AlphaECS.Unity;
using SubjectNerd.Utilities;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UniRx;

public class BuyButtonComponent : ComponentBehaviour {

}
