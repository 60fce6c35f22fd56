/*
 * Field-less class that holds nothing but its type.
 */
using AlphaECS;
using UnityEngine;

public class ItemProcessedEvent {}
