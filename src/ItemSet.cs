/*
 * Asset that lists GameObjects in an editor-reorderable list, together with a DestroyOnComplete
 * flag.
 */
using System.Collections.Generic;
using SubjectNerd.Utilities;
using UnityEngine;

[CreateAssetMenu( menuName = "Item Set" )]
public class ItemSet : ScriptableObject {
  [Reorderable]
  public List<GameObject> Items;

  public bool DestroyOnComplete;
}
