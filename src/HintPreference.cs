/*
 * Asset type that can be created from Unity's Create menu and stores a single Hint.
 */
using SubjectNerd.Utilities;
using UnityEngine;

[CreateAssetMenu(menuName = "HintPreference")]
public class HintPreference : ScriptableObject
{
    public Hint Hint;
}
