/*
 * Holds an object's color data: reactive base and blender colors that other code can subscribe to,
 * a plain particle color, and fixed overlay tints named for boiled, steamed, grilled, fried and
 * burnt.
 */
using AlphaECS.Unity;
using UniRx;
using UnityEngine;
using UnityEngine.Serialization;

public class ColorComponent : ComponentBehaviour
{
    /// <summary>
    /// FormerlySerializedAs lets Unity load values saved under the old field name into this field.
    /// </summary>
    [FormerlySerializedAs("OverlayColor")]
    public ColorReactiveProperty BaseColor = new ColorReactiveProperty();
    public ColorReactiveProperty BlenderColor = new ColorReactiveProperty();

	[FormerlySerializedAs("SliceColor")]
	public Color ParticleColor;
    public Color BoiledOverlayColor = new Color(0.7f, 0.7f, 0.7f);
    public Color SteamedOverlayColor = new Color(0.7f,0.7f,0.7f);
    public Color GrilledOverlayColor = new Color(0.4f, 0.4f, 0.4f);
    public Color FriedOverlayColor = new Color(0.4f, 0.4f, 0.4f);
    public Color BurntOverlayColor = new Color(0.3f, 0.3f, 0.3f);
}
