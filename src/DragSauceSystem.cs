/*
 * Links sauce pieces to the dish part they sit under, and dents a deformable sauce mesh wherever a
 * selected piece lies. Initialize builds three entity groups and OnEnable subscribes to their add
 * streams, so Initialize must run first. A dish part that becomes ready passes its selection state
 * down to the sauce pieces under its view. Each piece's selection then pushes the mesh vertices
 * inside its collider down, sets shader values on the sauce renderer and drives the piece's
 * animator. Every subscription is tied to this system's Disposer and to the disposers of the
 * components it touches, so it ends when any of them is disposed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlphaECS;
using AlphaECS.Unity;
using DG.Tweening;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Zenject;
using Vector3 = UnityEngine.Vector3;

public class DragSauceSystem : SystemBehaviour
{
    private IGroup DishPartEntities;
    private IGroup SauceMushEntities;
    private IGroup DeformableSauceEntities;
    /// <summary>
    /// Shader property names written into the sauce renderer's MaterialPropertyBlock when a piece
    /// is selected.
    /// </summary>
    private const string Clip = "_Clip";
    private const string Position = "_Position";
    private const string RadiusStr = "_Radius";
    
    public override void Initialize(AlphaECS.IEventSystem eventSystem, AlphaECS.IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);
        
        // Dish parts that can be selected and have a view; their selection is relayed to the sauce
        // pieces below them.
        DishPartEntities = CreateGroup(new HashSet<Type>
        {
            typeof(DishPartComponent),
            typeof(InteractableComponent),
            typeof(ViewComponent)
        });
        
        // Sauce pieces: the collider bounds choose which vertices dent, and the animator shows the
        // selected state.
        SauceMushEntities = CreateGroup(new HashSet<Type>
        {
            typeof(SauceMushComponent),
            typeof(ViewComponent),
            typeof(BoxCollider),
            typeof(Animator),
        });

        // The sauce whose mesh is dented; it needs a filter for the vertices and a renderer for
        // the shader values.
        DeformableSauceEntities = CreateGroup(new HashSet<Type>
        {
            typeof(DeformableSauceComponent),
            typeof(ViewComponent),
            typeof(MeshFilter),
            typeof(MeshRenderer)
        });

    }
    public override void OnEnable()
    {
        base.OnEnable();

        DishPartEntities.OnAdd().Subscribe(entity =>
        {
            var viewComponent = entity.GetComponent<ViewComponent>();
            var dishPartComponent = entity.GetComponent<DishPartComponent>();
            var interactableComponent = entity.GetComponent<InteractableComponent>();

            // Runs when IsReady turns true; DistinctUntilChanged keeps a repeated true from wiring
            // the same pieces again.
            dishPartComponent.IsReady.DistinctUntilChanged().Where(b => b)
                .Subscribe(_ =>
                {
                    foreach (var sauceMushEntity in SauceMushEntities.Entities)
                    {
                        var sauceViewComponent = sauceMushEntity.GetComponent<ViewComponent>();
                        var sauceMushComponent = sauceMushEntity.GetComponent<SauceMushComponent>();

                        // IsChildOf is true for any descendant of the dish part's root transform
                        // and for that transform itself, so only pieces under this dish follow its
                        // selection.
                        if (sauceViewComponent.Transforms[0].IsChildOf(viewComponent.Transforms[0]))
                        {
                            interactableComponent.IsSelected
                                .DistinctUntilChanged()
                                .Subscribe(b => { sauceMushComponent.IsSelected.Value = b; })
                                .AddTo(this.Disposer)
                                .AddTo(dishPartComponent.Disposer)
                                .AddTo(sauceMushComponent.Disposer);
                        }
                    }
                }).AddTo(this.Disposer).AddTo(dishPartComponent.Disposer);
        }).AddTo(this.Disposer);

        DeformableSauceEntities.OnAdd().Subscribe(entity =>
        {
            var viewComponent = entity.GetComponent<ViewComponent>();
            var deformableSauceComponent = entity.GetComponent<DeformableSauceComponent>();
            var meshRenderer = entity.GetComponent<MeshRenderer>();
            // MeshFilter.mesh hands back a mesh copy owned by this filter, so the dents change
            // this sauce only.
            var mesh = entity.GetComponent<MeshFilter>().mesh;
            // The rest snapshot and the pieces already wired, kept across runs.
            Vector3[] completedVertices = null;
            var wiredPieces = new HashSet<SauceMushComponent>();

            // Two triggers start a wiring run. The percentage reaching 1 or more emits true. A
            // sauce piece added after completion emits false, so the snapshot is not retaken, and
            // ThrottleFrame(1) folds a burst of such adds into one run.
            deformableSauceComponent.CurrentPercentage
                .DistinctUntilChanged()
                .Where(p => p >= 1)
                .Select(_ => true)
                .Merge(SauceMushEntities.OnAdd()
                    .Where(a => deformableSauceComponent.CurrentPercentage.Value >= 1)
                    .ThrottleFrame(1)
                    .Select(_ => false))
                .Subscribe(completed =>
                {
                    // Snapshot of the completed surface, taken only when the sauce completes, as a
                    // late piece may come while another dents the mesh; every dent is measured from
                    // these rest positions, so repeated selections do not sink the mesh further.
                    if (completed) completedVertices = mesh.vertices;
                    foreach (var sauceMushEntity in SauceMushEntities.Entities)
                    {
                        var sauceViewComponent = sauceMushEntity.GetComponent<ViewComponent>();
                        var boxCollider = sauceMushEntity.GetComponent<BoxCollider>();
                        var sauceMushComponent = sauceMushEntity.GetComponent<SauceMushComponent>();
                        var propertyBlock = new MaterialPropertyBlock();
                        var animator = sauceMushEntity.GetComponent<Animator>();
                        // Each piece is wired once; a later run only wires the new ones.
                        if (!wiredPieces.Add(sauceMushComponent)) continue;
                        
                        // Kept per piece across selection changes: bounds hold the collider box
                        // from the last selection, so a deselect restores the same vertices that
                        // were dented.
                        var position = Vector3.zero;
                        var bounds = new Bounds();

                        System.IDisposable disposable = null;
                        
                        disposable = sauceMushComponent.IsSelected.DistinctUntilChanged().Subscribe(isSelected =>
                        {
                            // mesh.vertices returns a copy; vertices outside the bounds keep their
                            // current values, so dents left by other pieces stay.
                            var vertices = mesh.vertices;

                            if (isSelected)
                            {
                                bounds = boxCollider.bounds;
                            }

                            for (var i = 0; i < vertices.Length; i++)
                            {
                                // The test compares the rest position, in world space, against the
                                // collider's world bounds. Example: a rest vertex at local y 0
                                // inside the box goes to y -0.05 on select and back to 0 on
                                // deselect, in mesh space.
                                var worldVertex =
                                    viewComponent.Transforms[0].TransformPoint(completedVertices[i]);
                                if (bounds.Contains(worldVertex))
                                {
                                    if (isSelected)
                                    {
                                        vertices[i] = completedVertices[i] + 0.05f * Vector3.down;
                                    }
                                    else
                                    {
                                        vertices[i] = completedVertices[i];
                                    }
                                }
                            }

                            if (isSelected)
                            {
                                // The shader centre sits Radius above the sauce root plus Offset:
                                // with root (0,0,0), Offset (0,0.1,0) and Radius 0.2 it is
                                // (0,0.3,0). These values are set only on select, so they stay
                                // after a deselect.
                                position = viewComponent.Transforms[0].position +
                                           deformableSauceComponent.Offset +
                                           deformableSauceComponent.Radius * Vector3.up;

                                // Reading the current block first keeps properties set elsewhere
                                // on this renderer.
                                meshRenderer.GetPropertyBlock(propertyBlock);
                                propertyBlock.SetFloat(Clip, deformableSauceComponent.Clip ? 1 : 0);
                                propertyBlock.SetFloat(RadiusStr, deformableSauceComponent.Radius);
                                propertyBlock.SetVector(Position, position);
                                meshRenderer.SetPropertyBlock(propertyBlock);
                            }

                            animator.SetBool(AnimatorParameters.IsSelected, isSelected);

                            // Writing the array back is what applies the dent to the mesh.
                            mesh.vertices = vertices;
                            
                        }).AddTo(this.Disposer).AddTo(deformableSauceComponent.Disposer).AddTo(sauceMushComponent.Disposer);
                        
                        // When the sauce piece's view is disabled, clears its selected animation,
                        // lifts its dent and stops its selection stream, so a later run wires it
                        // again; the null check makes this run only once.
                        sauceViewComponent.Transforms[0].OnDisableAsObservable().Where(a => disposable != null).Subscribe( a =>
                        {
                            animator.SetBool(AnimatorParameters.IsSelected, false);
                            // Assigning the snapshot resets every vertex, not only those under
                            // this piece.
                            if (sauceMushComponent.IsSelected.Value) mesh.vertices = completedVertices;
                            disposable.Dispose();
                            disposable = null;
                            wiredPieces.Remove(sauceMushComponent);
                        }).AddTo(this.Disposer).AddTo(deformableSauceComponent.Disposer).AddTo(sauceMushComponent.Disposer);
                    }
                }).AddTo(this.Disposer).AddTo(deformableSauceComponent.Disposer);
        }).AddTo(this.Disposer);
    }
}
