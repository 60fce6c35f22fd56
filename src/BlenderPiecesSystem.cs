/*
 * Makes chopped pieces take on the look of an ingredient in the blender. Each time an entity with
 * a blender component joins, its component is stored in a shared field and the chopped-piece
 * subscription is made. Each chopped piece that then joins has its vertex colours cleared and its
 * first view object hidden. When that piece is later enabled while the blender's absorber holds
 * items, a random item is chosen. Its averaged vertex colour, material, blender colour and
 * heatable data are copied onto the piece.
 */
using AlphaECS;
using AlphaECS.Unity;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using System.Linq;
using System;

public class BlenderPiecesSystem : SystemBehaviour
{
    private IGroup choppedPieces;
    private IGroup blenders;
    /// <summary>
    /// Set by the most recently added blender and read by every enabled-piece handler at the moment
    /// it fires, so a later blender replaces it for all pieces.
    /// </summary>
    private BlenderComponent blenderComponent;

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);
        choppedPieces = CreateGroup(new[]
        {
            typeof(ChoppedComponent),
            typeof(UnityEngine.MeshRenderer),
            typeof(UnityEngine.MeshFilter),
            typeof(ColorComponent),
            typeof(HeatableComponent),
            typeof(AlphaECS.Unity.ViewComponent)
        });

        blenders = CreateGroup(new[]
       {
            typeof(BlenderComponent)
        });
    }

    public override void OnEnable()
    {
        base.OnEnable();

        blenders.OnAdd().Subscribe(entity =>
        {
            blenderComponent = entity.GetComponent<BlenderComponent>();
            // Chopped pieces are only handled once a blender exists, because their handlers
            // dereference blenderComponent.
            OnDependenciesLoaded();
        }).AddTo(Disposer);
    }

    private void OnDependenciesLoaded()
    {
        choppedPieces.OnAdd().Subscribe(entity =>
        {
            var viewComponent = entity.GetComponent<AlphaECS.Unity.ViewComponent>();
            var choppedComponent = entity.GetComponent<ChoppedComponent>();
            var meshRenderer = entity.GetComponent<UnityEngine.MeshRenderer>();
            var meshFilter = entity.GetComponent<UnityEngine.MeshFilter>();
            var colorComponent = entity.GetComponent<ColorComponent>();
            var heatableComponent = entity.GetComponent<HeatableComponent>();
            // Every vertex starts as Color.clear, so a piece stays fully transparent until an
            // ingredient's colour is copied onto it.
            var colors = new Color[meshFilter.mesh.vertexCount];

            for (int i = 0; i < meshFilter.mesh.vertexCount; i++)
            {
                colors[i] = Color.clear;
            }

            meshFilter.mesh.colors = colors;

            choppedComponent.OnEnableAsObservable().Where(_ => blenderComponent.Absorber.Items.Count > 0).Subscribe(_ =>
            {
                /// Copy the material and color of a random ingredient
                var activeChildren = blenderComponent.Power.Value != 0 ? blenderComponent.Absorber.Items.ToArray() : blenderComponent.Absorber.Items.Where(i => !i.activeSelf).ToArray();

                // With the blender's power at zero, only inactive items are candidates. If none
                // are inactive, every item is used, which the absorber-count check above keeps
                // non-empty.
                if (activeChildren == null || activeChildren.Length == 0)
                {
                    activeChildren = blenderComponent.Absorber.Items.ToArray();
                }

                var randomChildIndex = UnityEngine.Random.Range(0, activeChildren.Length);
                var randomChild = activeChildren[randomChildIndex];
                // The chosen item must carry an EntityBehaviour whose entity has a MeshFilter,
                // ColorComponent, HeatableComponent and MeshRenderer, since all four are read from
                // it.
                var randomEntity = activeChildren[randomChildIndex].GetComponent<EntityBehaviour>().Entity;
                var childColors = randomEntity.GetComponent<MeshFilter>().mesh.colors;
                var childBlenderColor = randomEntity.GetComponent<ColorComponent>().BlenderColor.Value;
                // Heatable state is copied by serialising the ingredient's component to JSON and
                // overwriting the piece's component with it further down. Only fields that
                // JsonUtility serialises are carried over.
                var childCookableJson = JsonUtility.ToJson(randomEntity.GetComponent<HeatableComponent>());

                var childColor = Color.white;

                // Averages the ingredient's vertex colours; with none it stays white.
                if (childColors.Length > 0)
                    childColor = new Color(childColors.Average(c => c.r), childColors.Average(c => c.g), childColors.Average(c => c.b));

                // The getter hands out a copy, so the colours are written back as a whole.
                var pieceColors = meshFilter.mesh.colors;
                // Every vertex of the piece gets the same averaged colour. For example, ingredient
                // vertices (1,0,0) and (0,0,1) give (0.5,0,0.5), with alpha 1 from the three-value
                // constructor.
                for (var i = 0; i < pieceColors.Length; i++)
                    pieceColors[i] = childColor;
                meshFilter.mesh.colors = pieceColors;

                

                // The piece's renderer takes the ingredient renderer's material.
                meshRenderer.material = randomEntity.GetComponent<MeshRenderer>().material;
                colorComponent.BlenderColor.Value = childBlenderColor;
                JsonUtility.FromJsonOverwrite(childCookableJson, heatableComponent);                

            }).AddTo(Disposer).AddTo(choppedComponent.Disposer);

            // Pieces are hidden as soon as they join, and the enable handler above does the
            // copying when one is shown again.
            viewComponent.Transforms[0].gameObject.SetActive(false);
        }).AddTo(Disposer);
    }
}
