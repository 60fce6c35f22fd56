/*
 * For each dish entity joining the dishware group, sets up reactive subscriptions that share a
 * closure-local current colour, a tint position property and the entity's pool of simple dishes.
 * Sauce particle hits, rising liquid levels and eaten food each set that colour and then push
 * mesh-local positions into the tint property, whose subscriber recolours nearby vertices. Toggle
 * changes show or hide the view and reset vertex colours to gray when it turns on. Every
 * subscription is added to the system's Disposer, and most also to a component's Disposer, so they
 * end when either is disposed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlphaECS.Unity;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using AlphaECS;
using UnityEngine.UI;

/// <summary>
/// Colours a dish's mesh vertices where sauce particles, poured liquid or eaten food touch it, and
/// when the recipe goes back to Step.None copies the tint onto a pooled simple dish that is then marked dirty.
/// </summary>
public class DishwareSystem : SystemBehaviour
{
    /// <summary>
    /// Dishes need a DishwareComponent, StageToggle and ViewComponent; liquids need a
    /// LiquidComponent and ColorComponent.
    /// </summary>
    private IGroup dishware;
    private IGroup liquids;

    /// <summary>
    /// Shader ID for "_Color", set once in Initialize and used by the Step.None handler to copy the
    /// material tint.
    /// </summary>
    private int colorProperty;
    /// <summary>
    /// Radius in mesh-local units around a tint position; with 0.02 a vertex 0.015 away is coloured
    /// and one 0.025 away is not.
    /// </summary>
    [SerializeField]
    private float maxColoringDistance = 0.02f;

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);
        dishware = CreateGroup(new HashSet<Type>
        {
            typeof (DishwareComponent),
            typeof (StageToggle),
            typeof (ViewComponent)
        });
        liquids = CreateGroup(new HashSet<Type>
        {
            typeof (LiquidComponent),
            typeof (ColorComponent)
        });

        colorProperty = Shader.PropertyToID("_Color");     
    }

    public override void OnEnable()
    {
        base.OnEnable();

        dishware.OnAdd().Subscribe(delegate (IEntity entity)
               {
                   var dishwareComponent = entity.GetComponent<DishwareComponent>();
                   var viewComponent = entity.GetComponent<ViewComponent>();
                   StageToggle toggle = entity.GetComponent<StageToggle>();
                   Transform dishwareTransform = viewComponent.Transforms[0];
                   // Gray doubles as the marker for untouched vertices; every handler below writes
                   // this shared colour just before pushing positions, so the last writer decides
                   // the tint.
                   Color color = Color.gray;
                   Vector3ReactiveProperty tintPosition = new Vector3ReactiveProperty();

                   // After the prefab subscription runs, this refers to the second instantiated
                   // copy until the Step.None handler reassigns it.
                   SimpleDishwareComponent simpleDishware = null;
                   // Each distinct non-null prefab rebuilds the pool: inactive copies are
                   // destroyed, active ones are only dropped from the list, then two inactive
                   // copies are created under this system's transform.
                   dishwareComponent.SimpleDishwarePrefab.DistinctUntilChanged()
                                    .Where(prefab => prefab != null)
                                    .Subscribe(prefab =>
                                               {
                                                   for (int i = 0; i < dishwareComponent.SimpleDishwares.Count; i++)
                                                   {
                                                       if (!dishwareComponent.SimpleDishwares[i].gameObject.activeInHierarchy)
                                                       {
                                                           Destroy(dishwareComponent.SimpleDishwares[i].gameObject);
                                                       }
                                                   }
                                                   dishwareComponent.SimpleDishwares.Clear();
                                                   for (int i = 0; i < 2; i++)
                                                   {
                                                       GameObject dish = PrefabFactory.Instantiate(prefab, transform, true);
                                                       simpleDishware = dish.GetComponent<SimpleDishwareComponent>();
                                                       dishwareComponent.SimpleDishwares.Add(simpleDishware);
                                                       dish.SetActive(false);
                                                   }
                                               }).AddTo(Disposer)
                                    .AddTo(dishwareComponent.Disposer);

                   // A ReactiveProperty emits its current value on subscribe, so Skip(1) drops the
                   // initial zero vector; DistinctUntilChanged also drops a position repeated back
                   // to back.
                   tintPosition.DistinctUntilChanged().Skip(1).Where(_ => toggle.IsOn && dishwareComponent.MeshRenderer != null && dishwareComponent.MeshFilter != null).Subscribe(delegate (Vector3 position)
                   {
                       // Reading MeshFilter.mesh gives this renderer its own mesh instance, so
                       // tinting does not affect other users of the shared mesh.
                       Mesh mesh = dishwareComponent.MeshFilter.mesh;
                       Color[] colors = mesh.colors;

                       Vector3[] allVertices = mesh.vertices;
                       // A mesh without vertex colours returns an empty array, so nothing is
                       // tinted until the toggle-on handler fills them with gray.
                       if (allVertices != null && allVertices.Count() > 0 && colors != null && colors.Count() > 0)
                       {
                           // i walks colors in step with vertices; Unity requires both arrays to
                           // have the same length.
                           int i = 0;
                           foreach (Vector3 vertice in allVertices)
                           {
                               if (Vector3.Distance(vertice, position) < maxColoringDistance)
                               {
                                   // An untouched vertex takes the colour directly; an already
                                   // tinted one is blended with it.
                                   if (colors[i] == Color.gray)
                                   {
                                       colors[i] = color;
                                   }
                                   else
                                   {
                                       colors[i] = colors[i].Blend(color);
                                   }
                                   // Alpha 0 keeps a tinted vertex from ever matching Color.gray
                                   // (alpha 1) again, so a second hit blends even if the tint was
                                   // gray.
                                   colors[i].a = 0;
                               }
                               ++i;
                           }
                           // mesh.colors returns a copy, so the edited array has to be assigned
                           // back.
                           mesh.colors = colors;
                       }
                   }).AddTo(Disposer)
                    .AddTo(viewComponent.Disposer);

                   // Only food parented under this dish's view transform counts, and only while
                   // the dish object is active.
                   EventSystem.OnEvent<FoodEatenEvent>().Where(e => dishwareComponent.gameObject.activeSelf && e.Food.transform.IsChildOf(dishwareTransform) && dishwareComponent.MeshRenderer != null && dishwareComponent.MeshFilter != null).Subscribe(delegate (FoodEatenEvent e)
                       {
                           color = e.Food.Color;
                           Vector3[] vertices = dishwareComponent.MeshFilter.mesh.vertices;
                           // Three random vertices are tinted; each assignment synchronously runs
                           // the tint subscriber with the colour set just above.
                           for (int i = 0; i < 3; i++)
                           {
                               int index = UnityEngine.Random.Range(0, vertices.Length);
                               tintPosition.Value = vertices[index];
                           }
                       }).AddTo(Disposer)
                       .AddTo(viewComponent.Disposer);

                   // Runs once per dish, so a liquid entity added later tints every dish whose
                   // toggle is on, not only one it is poured into.
                   liquids.OnAdd().Subscribe(delegate(IEntity e)
                   {
                       LiquidComponent liquid = e.GetComponent<LiquidComponent>();
                       ColorComponent liquidColor = e.GetComponent<ColorComponent>();

                       // Pairwise needs two distinct values; e.g. 0.2 to 0.3 tints, 0.3 to 0.25
                       // does not.
                       liquid.Percent.DistinctUntilChanged().Pairwise().Where(pair => pair.Current > pair.Previous)
                             .Subscribe(delegate
                                 {
                                     color = liquidColor.BlenderColor.Value;
                                     Vector3[] vertices = dishwareComponent.MeshFilter.mesh.vertices;
                                     for (int i = 0; i < 3; i++)
                                     {
                                         int index = UnityEngine.Random.Range(0, vertices.Length);
                                         tintPosition.Value = vertices[index];
                                     }
                                 }).AddTo(Disposer)
                             .AddTo(liquid.Disposer);

                   }).AddTo(Disposer);

                   // The list is a reused buffer for collision results and the dictionary caches
                   // ParticleSystem lookups per colliding object until the Step.None handler
                   // clears it.
                   List<ParticleCollisionEvent> collisionEvents = new List<ParticleCollisionEvent>();
                   Dictionary<GameObject, ParticleSystem> recordedParticleSystems = new Dictionary<GameObject, ParticleSystem>();
                   // Only sauce-layer particles count, and ThrottleFirst lets through at most one
                   // hit per second.
                   dishwareTransform.OnParticleCollisionAsObservable()
                              .Where(go => toggle.IsOn && dishwareComponent.MeshRenderer != null && dishwareComponent.MeshFilter != null && go.layer == LayerUtilities.SauceLayer).ThrottleFirst(TimeSpan.FromSeconds(1)).Subscribe(delegate(GameObject go)
                                  {
                                      ParticleSystem ps = null;
                                      if (recordedParticleSystems.ContainsKey(go))
                                      {
                                          ps = recordedParticleSystems[go];
                                      }
                                      // A cache miss, or a cached system that Unity reports as
                                      // destroyed, falls back to a fresh GetComponent.
                                      if (ps == null)
                                      {
                                          ps = go.GetComponent<ParticleSystem>();
                                          if (ps != null)
                                          {
                                              if (recordedParticleSystems.ContainsKey(go))
                                              {
                                                  recordedParticleSystems[go] = ps;
                                              }
                                              else
                                              {
                                                  recordedParticleSystems.Add(go, ps);
                                              }
                                          }
                                      }
                                      // Fills the buffer with this particle system's collisions
                                      // against the dish object.
                                      ps.GetCollisionEvents(dishwareTransform.gameObject, collisionEvents);
                                      color = ps.main.startColor.color;
                                      if (collisionEvents != null
                                          && collisionEvents.Count > 0)
                                      {
                                          // The first intersection is moved into the MeshFilter's
                                          // local space so it compares against mesh.vertices in
                                          // the tint subscriber.
                                          tintPosition.Value = dishwareComponent.MeshFilter.transform.InverseTransformPoint(collisionEvents[0].intersection);
                                      }
                                  }).AddTo(Disposer)
                              .AddTo(viewComponent.Disposer);

                   // Fires once per return to Step.None while the dish is shown, because the
                   // handler turns the toggle off.
                   EventSystem.OnEvent<StepStageChangedEvent>().Where(e => e.State.Step == Step.None && toggle.IsOn).Subscribe(delegate
                   {
                       // Turning the toggle off before the checks hides the dish through the isOn
                       // subscription even when the handler returns early.
                       toggle.IsOn = false;
                       
                       MovableComponent movable = dishwareComponent.GetComponent<MovableComponent>();
                       
                       // Copying to a simple dish happens only when the movable target's parent
                       // carries a SeatComponent; an early return also leaves the particle cache
                       // uncleared.
                       if (movable == null || movable.MovableTarget.Value == null
                        || movable.MovableTarget.Value.TargetTransform.parent == null
                        || movable.MovableTarget.Value.TargetTransform.parent.GetComponent<SeatComponent>() == null)
                        {
                           return;
                       }

                       // Takes the first inactive pooled copy; if both are active, simpleDishware
                       // keeps whichever copy was assigned last, and with no pool none is marked dirty.
                       foreach(SimpleDishwareComponent simpleDish in dishwareComponent.SimpleDishwares)
                       {
                           if (simpleDish.gameObject.activeSelf)
                           {
                               continue;
                           }

                           simpleDishware = simpleDish;
                           simpleDishware.transform.SetPositionAndRotation(dishwareComponent.transform.position, Quaternion.identity);
                           // The material tint is copied only when both materials expose _Color.
                           if (dishwareComponent.MeshRenderer.material.HasProperty(colorProperty) && simpleDishware.MeshRenderer.material.HasProperty(colorProperty))
                           {
                               simpleDishware.MeshRenderer.material.SetColor(colorProperty, dishwareComponent.MeshRenderer.material.GetColor(colorProperty));
                           }
                           // Vertex colours are copied before activation, so the copy appears
                           // already stained.
                           simpleDishware.MeshFilter.mesh.colors = dishwareComponent.MeshFilter.mesh.colors;
                    
                           simpleDishware.gameObject.SetActive(true);
                           break;
                       }

                       // The DirtComponent comes from simpleDishware, which may be the copy chosen
                       // above or an earlier reference.
                       var dirt = simpleDishware != null ? simpleDishware.GetComponent<DirtComponent>() : null;
                       if (dirt != null)
                       {
                           dirt.IsDirty.Value = true;
                       }
                       recordedParticleSystems.Clear();
                   }).AddTo(Disposer)
                   .AddTo(toggle.Disposer);

                   // The toggle state alone decides whether the dish view object is active.
                   toggle.isOn.DistinctUntilChanged().Subscribe(delegate (bool b)
                       {
                           viewComponent.Transforms[0].gameObject.SetActive(b);
                       }).AddTo(Disposer)
                       .AddTo(dishwareComponent.Disposer);


                    // Turning the toggle on activates the view through the subscription above,
                    // which fires OnEnable, and the merged isOn stream fires too, so the colours
                    // can be reset to gray twice for one change.
                    viewComponent.Transforms[0].OnEnableAsObservable().Select(_ => toggle.IsOn).Merge(toggle.isOn.DistinctUntilChanged()).Where(b => b && dishwareComponent.MeshRenderer != null && dishwareComponent.MeshFilter != null).Subscribe(delegate (bool b)
                           {
                               Color[] colors = new Color[dishwareComponent.MeshFilter.mesh.vertices.Length];
                               for (int i = 0; i < colors.Length; i++)
                               {
                                   colors[i] = Color.gray;
                               }
                               dishwareComponent.MeshFilter.mesh.colors = colors;
                           }).AddTo(Disposer)
                           .AddTo(dishwareComponent.Disposer);
                   
               }).AddTo(Disposer);
    }
}
