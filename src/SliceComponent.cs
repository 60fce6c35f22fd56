/*
 * Component holding a sliceable object's volume settings and its reactive current volume, plus a
 * lazily found Rigidbody and a round-robin particle picker.
 */
using System;
using AlphaECS.Unity;
using UniRx;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class SliceComponent : ComponentBehaviour
{
	[Tooltip("cm^3")] public float StartingVolume;

	[Tooltip("The minimum effective size that can be cut (cm^3)")]
	public float minSize = SliceUtilities.DefaultGlobalMinCutVolume;
	[Tooltip("g/cm^3")]
	public float density = 0.95f;

	[FormerlySerializedAs("volume")] public FloatReactiveProperty Volume = new FloatReactiveProperty(0.0f);

	public ParticleSystem[] particles;

	[HideInInspector]
	public int particleIndex;

	[NonSerialized] 
	public bool IsTweening;

	Rigidbody m_Rigidbody;
	public Rigidbody Rigidbody
	{
		get
		{
			// Searches only while nothing is cached. It tries the Rigidbody on the first child
			// collider, then that collider's attached body; a null result is retried on the next
			// read.
			if (m_Rigidbody == null)
			{
				var collider = GetComponentInChildren<Collider>();
				if (collider != null)
				{
					m_Rigidbody = collider.GetComponent<Rigidbody>();
					if (m_Rigidbody == null)
					{
						m_Rigidbody = collider.attachedRigidbody;
					}
				}
			}
			return m_Rigidbody;
		}
		set
		{
			m_Rigidbody = value;
		}
	}

	public ParticleSystem Particle
	{
		get
		{
			if(particles == null || particles.Length == 0)
			{
				return null;
			}

			// Each read advances the index before returning. With three systems and an index of 0,
			// successive reads return particles[1], [2], then [0].
			particleIndex++;
			if(particleIndex >= particles.Length)
			{
				particleIndex = 0;
			}

			return particles[particleIndex];
		}
	}
}
