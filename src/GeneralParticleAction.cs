/*
 * Places and fires a particle system where a particle collision hit something. Hits on the food
 * layer, or every hit when OnlyOnTheSurface is set, attach the effect at the impact point, facing
 * along the hit normal. Other hits attach it to an absorber's container or to the hit object and,
 * when a mesh is found, move it to a random upward-facing vertex of that mesh. Lookups for
 * absorbers, mesh filters and skinned renderers are cached in static dictionaries keyed by
 * GameObject, which every instance of this asset shares and only Dispose empties.
 */
using System.Collections.Generic;
using AlphaECS;
using DG.Tweening;
using UnityEngine;
using Object = UnityEngine.Object;

[CreateAssetMenu( menuName = "Particle Actions/General" )]
public class GeneralParticleAction : ParticleDelegate {
  private static ParticleSystem.Particle[] Particles = new ParticleSystem.Particle[500];

  /// <summary>
  /// The caches also store null results, but a cached null is treated as a miss, so an object
  /// without the component is searched again on every hit.
  /// </summary>
  private static Dictionary<GameObject, MeshFilter> meshFilterIndex = new Dictionary<GameObject, MeshFilter>();
  private static Dictionary<GameObject, SkinnedMeshRenderer> skinnedMeshRendererIndex = new Dictionary<GameObject, SkinnedMeshRenderer>();
  private static Dictionary<GameObject, AbsorberComponent> absorbIndex = new Dictionary<GameObject, AbsorberComponent>();

  /// <summary>
  /// Name of an optional child transform that becomes the parent for surface hits instead of the
  /// hit object itself.
  /// </summary>
  private static string Anchor = "Anchor";

  /// <summary>
  /// Forces the surface placement path for every hit, not only for hits on the food layer.
  /// </summary>
  public bool OnlyOnTheSurface;
  /// <summary>
  /// When set, emits one particle with the collision's emit parameters instead of playing the whole
  /// system.
  /// </summary>
  public bool CopyParticle;
  /// <summary>
  /// Written to the main module's maxParticles on every call, overriding the value in the prefab.
  /// </summary>
  public int MaxParticles = 1;

  public override void Execute( IEntity particleTarget, ParticleSystem particleSystem, GameObject hitObject, ParticleCollisionEvent collisionEvent,
    ParticleSystem.EmitParams emitParams ) {
    if ( OnlyOnTheSurface || hitObject.layer == LayerUtilities.FoodLayerBase ) {
      particleSystem.transform.SetParent( hitObject.transform.Find( Anchor ) != null ? hitObject.transform.Find( Anchor ) : hitObject.transform );
      particleSystem.transform.position = collisionEvent.intersection;
      particleSystem.transform.localScale = Vector3.one;
      particleSystem.transform.LookAt( collisionEvent.intersection + collisionEvent.normal );
    }
    else {
      AbsorberComponent absorber = null;
      if ( absorbIndex.ContainsKey( hitObject ) ) {
        absorber = absorbIndex[hitObject];
      }

      // Runs for objects not yet cached and for cached nulls, and stores the result either way.
      if ( absorber == null ) {
        absorber = hitObject.transform.GetComponentInChildren<AbsorberComponent>();

        if ( absorbIndex.ContainsKey( hitObject ) ) {
          absorbIndex[hitObject] = absorber;
        }
        else {
          absorbIndex.Add( hitObject, absorber );
        }
      }

      Transform meshTransform = null;
      var mesh = GetMesh( hitObject, out meshTransform );

      // Parenting to the absorber's container makes the effect follow that container; without a
      // container, the hit object becomes the parent.
      if ( absorber != null && absorber.Container.Value != null ) {
        particleSystem.transform.SetParent( absorber.Container.Value );
      }
      else {
        particleSystem.transform.SetParent( hitObject.transform );
      }

      if ( mesh != null ) {
        var normals = mesh.normals;
        var vertices = mesh.vertices;
        var upNormals = new List<int>();
        // Collects the indices of vertices whose normal has a positive dot product with
        // Vector3.up. The normals are in the mesh's local space, so on a rotated mesh this tests
        // against the mesh's own up. For example, the top-face vertices of an unrotated cube pass
        // and its side vertices do not.
        for ( var i = 0; i < normals.Length; i++ ) {
          if ( Vector3.Dot( normals[i], Vector3.up ) > 0f ) {
            upNormals.Add( i );
          }
        }

        if ( upNormals.Count > 0 ) {
          var randomUpNormalIndex = Random.Range( 0, upNormals.Count );
          // The chosen vertex and normal are converted from mesh space to world space, so the
          // effect sits on the rendered surface and faces outward.
          var mappedUpNormal = meshTransform.TransformDirection( normals[upNormals[randomUpNormalIndex]] );

          particleSystem.transform.position = meshTransform.TransformPoint( vertices[upNormals[randomUpNormalIndex]] );
          particleSystem.transform.LookAt( particleSystem.transform.position + mappedUpNormal );
        }
        else {
          // With no upward vertex, placement falls back to the impact point and the hit normal.
          particleSystem.transform.position = collisionEvent.intersection;
          particleSystem.transform.LookAt( collisionEvent.intersection + collisionEvent.normal );
        }
      }
      else {
        particleSystem.transform.position = collisionEvent.intersection;
        particleSystem.transform.LookAt( collisionEvent.intersection + collisionEvent.normal );
      }
    }

    // SetParent keeps world scale by adjusting local scale; resetting local scale here undoes
    // that, so the effect takes on the new parent's scale.
    particleSystem.transform.localScale = Vector3.one;
    var mainModule = particleSystem.main;
    mainModule.maxParticles = MaxParticles;

    if ( CopyParticle ) {
      particleSystem.Emit( emitParams, 1 );
    }
    else {
      particleSystem.Play();
    }
  }

  /// <summary>
  /// Empties the shared caches; because they are static, this clears them for every instance of
  /// this action.
  /// </summary>
  public override void Dispose() {
    absorbIndex.Clear();
    meshFilterIndex.Clear();
    skinnedMeshRendererIndex.Clear();
  }

  /// <summary>
  /// Finds a mesh for the hit object. It searches in this order: cached filter, parent's cached
  /// filter, own filter, child filter, skinned renderer on self and children, then the parent's
  /// filter. meshTransform receives the transform that owns the mesh.
  /// </summary>
  private Mesh GetMesh( GameObject hitObject, out Transform meshTransform ) {
    meshTransform = null;

    MeshFilter meshFilter = null;
    if ( meshFilterIndex.ContainsKey( hitObject ) ) {
      meshFilter = meshFilterIndex[hitObject];
    }

    // Reuses a filter cached for the parent; when one is found, hitObject switches to the parent
    // so the object that holds the mesh is the one used.
    if ( meshFilter == null && hitObject.transform.parent != null && meshFilterIndex.ContainsKey( hitObject.transform.parent.gameObject ) ) {
      meshFilter = meshFilterIndex[hitObject.transform.parent.gameObject];
      if ( meshFilter != null ) {
        hitObject = hitObject.transform.parent.gameObject;
      }
    }

    // From here on, each lookup result, null or not, is written back to the cache under the
    // current hitObject.
    if ( meshFilter == null ) {
      meshFilter = hitObject.GetComponent<MeshFilter>();
      if ( meshFilterIndex.ContainsKey( hitObject ) ) {
        meshFilterIndex[hitObject] = meshFilter;
      }
      else {
        meshFilterIndex.Add( hitObject, meshFilter );
      }
    }

    if ( meshFilter == null ) {
      meshFilter = hitObject.GetComponentInChildren<MeshFilter>();
      if ( meshFilterIndex.ContainsKey( hitObject ) ) {
        meshFilterIndex[hitObject] = meshFilter;
      }
      else {
        meshFilterIndex.Add( hitObject, meshFilter );
      }
    }

    SkinnedMeshRenderer skinnedMeshRenderer = null;
    // Skinned renderers are checked only when no mesh filter was found on the object or its
    // children.
    if ( meshFilter == null ) {
      if ( skinnedMeshRendererIndex.ContainsKey( hitObject ) ) {
        skinnedMeshRenderer = skinnedMeshRendererIndex[hitObject];
      }

      if ( skinnedMeshRenderer == null ) {
        skinnedMeshRenderer = hitObject.GetComponent<SkinnedMeshRenderer>();
        if ( skinnedMeshRendererIndex.ContainsKey( hitObject ) ) {
          skinnedMeshRendererIndex[hitObject] = skinnedMeshRenderer;
        }
        else {
          skinnedMeshRendererIndex.Add( hitObject, skinnedMeshRenderer );
        }
      }
    }

    if ( meshFilter == null && skinnedMeshRenderer == null ) {
      skinnedMeshRenderer = hitObject.GetComponentInChildren<SkinnedMeshRenderer>();
      if ( skinnedMeshRendererIndex.ContainsKey( hitObject ) ) {
        skinnedMeshRendererIndex[hitObject] = skinnedMeshRenderer;
      }
      else {
        skinnedMeshRendererIndex.Add( hitObject, skinnedMeshRenderer );
      }
    }

    // Last resort: a mesh filter on the direct parent, cached under the parent.
    if ( meshFilter == null && skinnedMeshRenderer == null && hitObject.transform.parent != null ) {
      meshFilter = hitObject.transform.parent.GetComponent<MeshFilter>();
      if ( meshFilter != null ) {
        hitObject = hitObject.transform.parent.gameObject;
        if ( meshFilterIndex.ContainsKey( hitObject ) ) {
          meshFilterIndex[hitObject] = meshFilter;
        }
        else {
          meshFilterIndex.Add( hitObject, meshFilter );
        }
      }
    }


    if ( meshFilter != null ) {
      meshTransform = meshFilter.transform;
      return meshFilter.mesh;
    }

    if ( skinnedMeshRenderer != null ) {
      // One static mesh is reused for every bake, so the mesh returned for a skinned hit is
      // overwritten by the next bake from any instance.
      if ( skinnedMesh == null ) {
        skinnedMesh = new Mesh();
      }

      meshTransform = skinnedMeshRenderer.transform;
      // Baking captures the current pose, so the chosen vertex matches the animated shape at the
      // moment of the hit.
      skinnedMeshRenderer.BakeMesh( skinnedMesh );

      return skinnedMesh;
    }


    return null;
  }

  private static Mesh skinnedMesh;
}
