/*
 * Member-less class whose type is its only content.
 */
using UnityEngine;

public class OpenKitchenFinished { }
