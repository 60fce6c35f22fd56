/*
 * Component keeping three lists of hat transforms, clothing renderers and clothing textures. Each
 * list is created empty.
 */
using AlphaECS;
using AlphaECS.Unity;
using System.Collections.Generic;
using UnityEngine;

public class UniformComponent : ComponentBehaviour
{
	public List<Transform> Hats = new List<Transform>();
	public List<Renderer> Clothing = new List<Renderer>();
	public List<Texture> ClothingTextures = new List<Texture>();
}
