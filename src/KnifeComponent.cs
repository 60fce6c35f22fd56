/*
 * Declares a serializable reactive property of KnifeType and a component holding one, which starts
 * at the enum default, PizzaKnife.
 */
using UniRx;
using AlphaECS.Unity;
using UnityEngine;
using System;

[Serializable]
public class KnifeTypeReactiveProperty : ReactiveProperty<KnifeType>
{
	public KnifeTypeReactiveProperty()
	{

	}

	public KnifeTypeReactiveProperty(KnifeType initialValue) : base(initialValue)
	{

	}
}

public class KnifeComponent : ComponentBehaviour
{
	public KnifeTypeReactiveProperty Type = new KnifeTypeReactiveProperty();
}
