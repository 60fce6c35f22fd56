using System.Collections.Generic;
using SubjectNerd.Utilities;
using UnityEngine;

/// <summary>
/// The animator commands an enabler sends to the enablables, one per enablable type.
/// </summary>
[CreateAssetMenu(menuName = "EnablerPreference")]
public class EnablerPreference : ScriptableObject
{
    [Reorderable] public List<EnablableCommand> Enablables;
}
