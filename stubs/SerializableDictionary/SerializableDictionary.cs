// Stand-in for the SerializableDictionary asset (a Dictionary that the Unity inspector can serialize): here a plain Dictionary.
using System;
using System.Collections.Generic;

[Serializable]
public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
{
}
