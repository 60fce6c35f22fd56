/*
 * Assigns materials to each entity that has a glasses component and a mesh renderer. It uses the
 * high material list when the graphics device is OpenGL ES 3 and the low list for every other
 * device type. Materials are loaded from Resources under the Materials folder and cached by full
 * path, so entities that share a path share one loaded material.
 */
using System.Collections.Generic;
using AlphaECS;
using AlphaECS.Unity;
using UnityEngine;
using UniRx;
using UnityEngine.Rendering;

public class GlassesSystem : SystemBehaviour
{
    private IGroup glasses;

    private const string RootPath = "Materials/";

    /// <summary>
    /// The cache is keyed by the full resource path, lives as long as the system, and is not
    /// cleared anywhere here.
    /// </summary>
    private Dictionary<string, Material> materialIndex = new Dictionary<string, Material>();

    public override void Initialize(AlphaECS.IEventSystem eventSystem, AlphaECS.IPoolManager poolManager, AlphaECS.GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);
        glasses = CreateGroup(new HashSet<System.Type> { typeof(GlassesComponent), typeof(MeshRenderer) });
    }

    public override void OnEnable()
    {
        base.OnEnable();

        glasses.OnAdd().Subscribe(entity =>
        {
            var renderer = entity.GetComponent<MeshRenderer>();
            var glasses = entity.GetComponent<GlassesComponent>();

            if (SystemInfo.graphicsDeviceType != UnityEngine.Rendering.GraphicsDeviceType.OpenGLES3)
            {
                renderer.materials = GetMaterials (glasses.LowMaterialPaths);
            }
            else
            {
                renderer.materials = GetMaterials(glasses.HighMaterialPaths);
            }

        }).AddTo(Disposer);

    }

    Material[] GetMaterials (List<string> paths)
    {
        // The result has one slot per path, in the same order, so an empty list gives an empty
        // array.
        Material[] mats = new Material[paths.Count];
        for (int i = 0; i < mats.Length; i++)
        {
            var path = RootPath + paths[i];
            // Whatever Resources.Load returns, including null for a path it cannot find, is cached
            // and reused on later lookups.
            if (materialIndex.ContainsKey(path))
            {
                mats[i] = materialIndex[path];
            }
            else
            {
                mats[i] = Resources.Load<Material>(path);
                materialIndex.Add(path, mats[i]);
            }
        }
        return mats;
    }

}
