using System;

/// <summary>
/// The type of one item an inventory holds, kept beside its serialized data.
/// </summary>
[Serializable]
public class SerializedItemType { }
