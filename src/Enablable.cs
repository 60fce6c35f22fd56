/*
 * Pairs an enablable category with an integer layer for serialized configuration.
 */
using System;

[Serializable]
public class Enablable {
	public int EnablableLayer;
	public EnablableType EnablableType;
}
