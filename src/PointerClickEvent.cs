/*
 * Property bag with a button ID, the pointer's event data and the sending GameObject.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PointerClickEvent
{
	public PointerClickEvent() { }
	public ButtonID ID { get; set; }
	public PointerEventData EventData { get; set; }
	public GameObject Sender { get; set; }
}
