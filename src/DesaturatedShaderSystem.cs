/*
 * Swaps shaders and UI materials according to each entity's DesaturationLevel: any level above
 * zero selects the desaturated shader and UI material, and zero or below selects the defaults.
 * When an entity is added, its renderers can be collected from its children. Their shared
 * materials are replaced by private copies so that the shader swap doesn't reach other objects
 * still using the originals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using AlphaECS;
using AlphaECS.Unity;

public class DesaturatedShaderSystem : SystemBehaviour { 
    IGroup DesaturatedEntities;
    public Material DefaultUIMaterial, DesaturatedUIMaterial;

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory) {
        base.Initialize(eventSystem, poolManager, groupFactory);

        DesaturatedEntities = CreateGroup(typeof(DesaturatedShaderComponent));
    }

    public override void OnEnable() {
        base.OnEnable();

        DesaturatedEntities.OnAdd().Subscribe(entity => {
            DesaturatedShaderComponent desaturationComponent = entity.GetComponent<DesaturatedShaderComponent>();

            // With AutoAddRenderers, the list is rebuilt from all MeshRenderers and
            // SpriteRenderers in children, inactive ones included.
            if(desaturationComponent.AutoAddRenderers) {
                desaturationComponent.Renderers.Clear();
                desaturationComponent.Renderers.AddRange(desaturationComponent.GetComponentsInChildren<MeshRenderer>(true).Select(r => r as Renderer));
                desaturationComponent.Renderers.AddRange(desaturationComponent.GetComponentsInChildren<SpriteRenderer>(true).Select(r => r as Renderer));
            }

            // Maps each original material to a single copy, so renderers that shared a material go
            // on sharing one copy.
            Dictionary<Material, Material> materials = new Dictionary<Material, Material>();

            foreach(Renderer renderer in desaturationComponent.Renderers) {
                if(renderer == null) continue;
                if(renderer.sharedMaterial == null) continue;
                
                if(!materials.ContainsKey(renderer.sharedMaterial)) {
                    Material newMaterial = new Material(renderer.sharedMaterial);
                    materials.Add(renderer.sharedMaterial, newMaterial);
                }

                renderer.sharedMaterial = materials[renderer.sharedMaterial];
            }

            desaturationComponent.Graphics.ForEachRun(g => {
                g.material = DefaultUIMaterial;
            });

            // StartWith applies the current level at once instead of waiting for the first change.
            desaturationComponent.DesaturationLevel.DistinctUntilChanged().StartWith(desaturationComponent.DesaturationLevel.Value).Subscribe(desaturationLevel => { 

                // Level 0.5 picks DesaturatedShader; level 0 or a negative level picks
                // DefaultShader.
                Shader shader = desaturationLevel > 0 ? desaturationComponent.DesaturatedShader : desaturationComponent.DefaultShader;

                foreach(Renderer renderer in desaturationComponent.Renderers) {
                    if(renderer == null) continue;
                    if(renderer.sharedMaterial == null) continue;
                    
                    // Changing the shader on a copy affects every renderer that shares that copy.
                    renderer.sharedMaterial.shader = shader;

                    renderer.enabled = false;
                    renderer.enabled = true;
                }

                Material uiMaterial = desaturationLevel > 0 ? DesaturatedUIMaterial : DefaultUIMaterial;

                desaturationComponent.Graphics.ForEachRun(g => {
                    g.material = uiMaterial;
                });

             }).AddTo(Disposer).AddTo(desaturationComponent.Disposer);

        }).AddTo(Disposer);
    }
}
