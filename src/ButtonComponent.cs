/*
 * Attaches a single ButtonID to a button object.
 */
using AlphaECS.Unity;
using SubjectNerd.Utilities;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UniRx;

public class ButtonComponent : ComponentBehaviour {
    public ButtonID ID;
}
