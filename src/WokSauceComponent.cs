/*
 * Empty marker component with no fields.
 */
using AlphaECS.Unity;
using UnityEngine;
using UniRx;
using DG.Tweening;

public class WokSauceComponent : ComponentBehaviour
{
}
