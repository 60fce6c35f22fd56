/*
 * Tints heatable food entities as they cook. For each entity entering the group, it gives the mesh
 * clear vertex colours if it has none. It then subscribes to the five heat percentages (boiled,
 * steamed, grilled, fried, burnt), and each one nudges the shared BaseColor reactive value toward
 * its own overlay colour. When the material has an _Overlay property, BaseColor changes and four
 * entity-specific events push that colour into the material. Every subscription is added to both
 * the system's Disposer and the component's Disposer, so it ends when either is disposed.
 */
using AlphaECS;
using AlphaECS.Unity;
using UniRx;
using UnityEngine;

public class ColorSystem : SystemBehaviour
{
    private IGroup ColorEntities;

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);

        ColorEntities = CreateGroup(typeof(HeatableComponent), typeof(ColorComponent), typeof(MeshRenderer), typeof(MeshFilter), typeof(FoodTypeComponent));
    }

    public override void OnEnable()
    {
        base.OnEnable();

        ColorEntities.OnAdd().Subscribe(entity =>
        {
            var colorComponent = entity.GetComponent<ColorComponent>();
            var foodType = entity.GetComponent<FoodTypeComponent>();
            var heatable = entity.GetComponent<HeatableComponent>();
            var renderer = entity.GetComponent<MeshRenderer>();
            var filter = entity.GetComponent<MeshFilter>();
            var overlayID = Shader.PropertyToID("_Overlay");

            // Meshes without vertex colours get one Color.clear entry per vertex, so the colour
            // array length matches the vertex count; an existing colour array is left alone.
            if (filter.mesh.colors == null || filter.mesh.colors.Length == 0)
            {
                var colors = new Color[filter.mesh.vertices.Length];
                
                for(var i=0;i<colors.Length;i++)
                {
                    colors[i] = Color.clear;
                }

                filter.mesh.colors = colors;
            }
            
            // Runs only when the percent actually changes, and moves BaseColor part way toward a
            // mix of itself and the boiled overlay weighted by percent. Example: BaseColor white,
            // overlay black and percent 0.5 give a target of grey 0.5 with alpha 1; with
            // Time.deltaTime 0.02 the lerp factor is 0.2, so each colour channel becomes 1 + (0.5
            // − 1) × 0.2 = 0.9. Color.Lerp clamps the factor to 1, so a frame of 0.1 s or longer
            // jumps straight to the target.
            heatable.BoiledPercent.DistinctUntilChanged().Subscribe(percent =>
            {
                var currentColor = colorComponent.BaseColor.Value;

                currentColor = Color.Lerp(currentColor, currentColor * (1f - percent) + colorComponent.BoiledOverlayColor * percent, Time.deltaTime * 10);

                colorComponent.BaseColor.Value = currentColor;
            }).AddTo(Disposer).AddTo(colorComponent.Disposer);

            // All five handlers read and write the same BaseColor, so their effects stack in
            // whatever order the percentages change.
            heatable.SteamedPercent.DistinctUntilChanged().Subscribe(percent =>
            {
                var currentColor = colorComponent.BaseColor.Value;

                currentColor = Color.Lerp(currentColor, currentColor * (1f - percent) + colorComponent.SteamedOverlayColor * percent, Time.deltaTime * 10);

                colorComponent.BaseColor.Value = currentColor;
            }).AddTo(Disposer).AddTo(colorComponent.Disposer);
            
            heatable.GrilledPercent.DistinctUntilChanged().Subscribe(percent =>
            {
                var currentColor = colorComponent.BaseColor.Value;

                currentColor = Color.Lerp(currentColor, currentColor * (1f - percent) + colorComponent.GrilledOverlayColor * percent, Time.deltaTime * 10);

                colorComponent.BaseColor.Value = currentColor;
            }).AddTo(Disposer).AddTo(colorComponent.Disposer);

            heatable.FriedPercent.DistinctUntilChanged().Subscribe(percent =>
            {
                var currentColor = colorComponent.BaseColor.Value;

                currentColor = Color.Lerp(currentColor, currentColor * (1f - percent) + colorComponent.FriedOverlayColor * percent, Time.deltaTime * 10);

                colorComponent.BaseColor.Value = currentColor;
            }).AddTo(Disposer).AddTo(colorComponent.Disposer);

            heatable.BurntPercent.DistinctUntilChanged().Subscribe(percent =>
            {
                var currentColor = colorComponent.BaseColor.Value;

                currentColor = Color.Lerp(currentColor, currentColor * (1f - percent) + colorComponent.BurntOverlayColor * percent, Time.deltaTime * 10);

                colorComponent.BaseColor.Value = currentColor;
            }).AddTo(Disposer).AddTo(colorComponent.Disposer);
            
            // Overlay updates are wired only when the material defines _Overlay; otherwise
            // BaseColor still changes but never reaches the renderer.
            if (renderer.sharedMaterial.HasProperty(overlayID))
            {
                // Besides BaseColor changes, the drag, undo and recover events re-send the current
                // BaseColor, but only when the event's entity carries this same ColorComponent
                // instance. This refreshes the material even when the colour itself has not
                // changed.
                colorComponent.BaseColor.DistinctUntilChanged()
                    .Merge(
                        EventSystem.OnEvent<DragOutsideStart>().Where(x => x.Entity.HasComponent<ColorComponent>() && x.Entity.GetComponent<ColorComponent>() == colorComponent).Select(x => x.Entity.GetComponent<ColorComponent>().BaseColor.Value),
                        EventSystem.OnEvent<DragOutsideStartNonInstantiate>().Where(x => x.Entity.HasComponent<ColorComponent>() && x.Entity.GetComponent<ColorComponent>() == colorComponent).Select(x => x.Entity.GetComponent<ColorComponent>().BaseColor.Value),
                        EventSystem.OnEvent<UndoPizzaIngredient>().Where(x => x.Entity.HasComponent<ColorComponent>() && x.Entity.GetComponent<ColorComponent>() == colorComponent).Select(x => x.Entity.GetComponent<ColorComponent>().BaseColor.Value),
                        EventSystem.OnEvent<RecoverIngredientEvent>().Where(x => x.Entity.HasComponent<ColorComponent>() && x.Entity.GetComponent<ColorComponent>() == colorComponent).Select(x => x.Entity.GetComponent<ColorComponent>().BaseColor.Value)
                        ).Subscribe(overlay =>
                        {
                            // Pieces write to renderer.material, which Unity gives each renderer
                            // as its own instance. Other food types write sharedMaterial, so every
                            // renderer sharing that material gets the colour.
                            if (foodType.Type == FoodType.Piece)
                                renderer.material.SetColor(overlayID, overlay);
                            else
                                renderer.sharedMaterial.SetColor(overlayID, overlay);
                    }).AddTo(Disposer).AddTo(colorComponent.Disposer);
            }
        }).AddTo(Disposer);
    }
}
