/*
 * Reactive count, a group threshold defaulting to 6, group sizes, and a stack of icon objects with
 * their parent transform.
 */
using System.Collections.Generic;
using UnityEngine;
using AlphaECS;
using AlphaECS.Unity;
using UniRx;

[NonSerializableData]
public class DragOutsideComponent : ComponentBehaviour
{
	// 注意 此组件不可被序列化 只是发射数据
	public IntReactiveProperty Count = new IntReactiveProperty();
	public int GroupThreshold = 6;
	public List<int> GroupsSize;
	/// <summary>
	/// Last icon pushed is the first one popped.
	/// </summary>
	public Stack<GameObject> Icons = new Stack<GameObject>();
	public Transform IconParent;
}
