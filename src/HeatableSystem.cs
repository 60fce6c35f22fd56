/*
 * For each entity that has a HeatableComponent, a mesh filter and a mesh renderer, this wires
 * reactive subscriptions when the entity joins the group. A heating request runs one cooking step.
 * A request is Heating turning true while a heater is assigned. In the step, grill or fry heat
 * raises vertex colors near the heater's plane, while boil and steam add to their percentages
 * directly. All percentages are then clamped and written back, CookedPercent is recomputed, and
 * Heating is reset. CookedPercent changes, plus drag, undo and recover events for this same
 * component, are pushed into the shader's curing value through a per-entity property block.
 */
using System;
using UnityEngine;
using AlphaECS;
using AlphaECS.Unity;
using UniRx;

public class HeatableSystem : SystemBehaviour
{
    private IGroup HeatableEntities { get; set; }

    private CompositeDisposable SteamDisposer = new CompositeDisposable();

    public HeatableSystem()
    {
    }

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);

        // The group requires all three components, so the renderer, mesh filter and heatable
        // lookups in OnEnable each find a component.
        HeatableEntities = CreateGroup(typeof(HeatableComponent), typeof(MeshFilter), typeof(MeshRenderer));
    }

    public override void OnEnable()
    {
        base.OnEnable();

        HeatableEntities.OnAdd().Subscribe(entity =>
		{
            var renderer = entity.GetComponent<MeshRenderer>();
            var heatable = entity.GetComponent<HeatableComponent>();
            var meshFilter = entity.GetComponent<MeshFilter>();
            
            Color previewColor = Color.clear;
            HeatType previewHeatType = HeatType.None;
            float previewHeatInterval = 0;
            // Looked up once per entity and used for both the HasProperty checks and SetFloat.
            int curingID = Shader.PropertyToID("_Curing");
            // One block per entity, reused on every update; GetPropertyBlock refills it first so
            // other per-renderer values already set on the renderer are kept.
            var block = new MaterialPropertyBlock();

            //When heater change, update simulated heat plane
            heatable.Heater
            .DistinctUntilChanged()
            .Subscribe(heater => {
                // Clearing the heater to null leaves the last HeatPlane in place.
                if(heater != null)
                    heatable.HeatPlane = new Plane(heatable.Heater.Value.HeatOrigin.up, heatable.Heater.Value.HeatOrigin.transform.position);
            }).AddTo(Disposer).AddTo(heatable.Disposer);


            //When start heating, simulate heat to geometry;
            heatable.Heating
            .DistinctUntilChanged()
            .Where(b => b && heatable.Heater.Value != null)
            .Subscribe(_ =>
            {
                // Percentages are copied into locals, accumulated over the whole step, and written
                // back once after clamping.
                float grilledPercent = heatable.GrilledPercent.Value;
                float friedPercent = heatable.FriedPercent.Value;
                float boiledPercent = heatable.BoiledPercent.Value;
                float steamedPercent = heatable.SteamedPercent.Value;
                float burntPercent = heatable.BurntPercent.Value;
                var heater = heatable.Heater.Value;
                // The plane is taken again on each tick, as the heater may have moved or tilted.
                heatable.HeatPlane = new Plane(heater.HeatOrigin.up, heater.HeatOrigin.transform.position);
                previewHeatType = heater.HeatType.Value;
                previewHeatInterval = heater.HeatInterval;
                // Vertex heating needs a positive depth, which also keeps the divisions by
                // HeatDepth below from dividing by zero.
                if (heater.HeatDepth > 0)
                {
                    // Grill and the three fry types take the per-vertex path; Boil and Steam are
                    // handled further down without touching the mesh.
                    if (heater.HeatType.Value == HeatType.Fry || 
                        heater.HeatType.Value == HeatType.Deepfry || 
                        heater.HeatType.Value == HeatType.DeepfryPot ||
                        heater.HeatType.Value == HeatType.Grill)
                    {
                        //Deal with vertex color (r for grilled, g for fried, b for burnt)
                        Color[] colors = meshFilter.mesh.colors;
                        // Colors and vertices are indexed together over colors.Length; the changed
                        // colors only take effect once the array is assigned back to the mesh.
                        Vector3[] vertices = meshFilter.mesh.vertices;

                        float grillSpeed = 0;
                        float friedSpeed = 0;
                        // Only one of the two speeds is nonzero: Grill uses GrillSpeed, every fry
                        // type uses FrySpeed.
                        if (heater.HeatType.Value == HeatType.Grill)
                            grillSpeed = heater.HeatIntensity.Value * heatable.GrillSpeed * heater.HeatInterval;
                        else
                            friedSpeed = heater.HeatIntensity.Value * heatable.FrySpeed * heater.HeatInterval;
                        float burnSpeed = heater.HeatIntensity.Value * heatable.BurnSpeed * heater.HeatInterval;
                        for (int i = 0; i < colors.Length; i++)
                        {
                            // The plane is in world space, so each local vertex is moved into
                            // world space before measuring.
                            Vector3 worldPos = meshFilter.transform.TransformPoint(vertices[i]);
                            // The absolute value lets vertices on either side of the plane be
                            // heated.
                            var heatDistance = Mathf.Abs(heatable.HeatPlane.GetDistanceToPoint(worldPos));
                            
                            //Only heat on point near heating plane
                            if (heatDistance>heater.HeatDepth)
                                continue;
                            Color c = colors[i];
                            var originalC = c;
                            if (heater.HeatType.Value == HeatType.Grill)
                            {
                                if (c.r < 1)
                                {
                                    // Linear falloff: with HeatDepth 0.1, distance 0.05 and
                                    // grillSpeed 0.2, red rises by 0.2 * (1 - 0.5) = 0.1; full
                                    // speed at the plane, none at HeatDepth.
                                    var cr = c.r + grillSpeed * (1 - (heatDistance / heater.HeatDepth));
                                    c.r = cr > 1 ? 1 : cr;
                                    // Only the gain left after capping counts, divided by the
                                    // color count, so the percentage is the average gain; with 100
                                    // colors, one vertex rising 0.5 adds 0.005.
                                    grilledPercent += (c.r - originalC.r) / colors.Length;
                                }
                            }
                            else
                            {
                                if (c.g < 1)
                                {
                                    var cg = c.g + friedSpeed * (1 - (heatDistance / heater.HeatDepth));
                                    c.g = cg > 1 ? 1 : cg;
                                    friedPercent += (c.g - originalC.g) / colors.Length;
                                }
                            }
                            
                            // Burning starts only once red or green has reached exactly 1, which
                            // can happen in the same step as the cap above. It uses the same
                            // distance falloff.
                            if (c.r == 1 || c.g == 1)
                            {
                                if (c.b < 1)
                                {
                                    var cb = c.b + burnSpeed * (1 - (heatDistance / heater.HeatDepth));
                                    c.b = cb > 1 ? 1 : cb;
                                    burntPercent += (c.b - originalC.b) / colors.Length;
                                }
                            }
                            
                            colors[i] = c;
                        }
                        // Writing the array back applies all vertex changes of this step at once.
                        meshFilter.mesh.colors = colors;
                    }
                }

                //Boil only if there's water inside pot
                if (heater.HeatType.Value == HeatType.Boil)
                {
                    // Boiling adds one flat amount per step, not per vertex, and only when a
                    // PotWaterComponent under the heater has a temperature above 0.3.
                    var potWater = heater.GetComponentInChildren<PotWaterComponent>();
                    if (potWater != null && potWater.Temperature.Temperature.Value > 0.3f)
                        boiledPercent += heater.HeatIntensity.Value * (heatable.BoilSpeed * heater.HeatInterval);
                }

                if (heater.HeatType.Value == HeatType.Steam)
                {
                    // Steaming adds its flat amount with no further condition.
                    steamedPercent += heater.HeatIntensity.Value * (heatable.SteamSpeed * heater.HeatInterval);                    
                }

                grilledPercent = Mathf.Clamp01(grilledPercent);
                friedPercent = Mathf.Clamp01(friedPercent);
                boiledPercent = Mathf.Clamp01(boiledPercent);
                steamedPercent = Mathf.Clamp01(steamedPercent);
                burntPercent = Mathf.Clamp01(burntPercent);

                heatable.GrilledPercent.Value = grilledPercent;
                heatable.FriedPercent.Value = friedPercent;
                heatable.BoiledPercent.Value = boiledPercent;
                heatable.SteamedPercent.Value = steamedPercent;
                heatable.BurntPercent.Value = burntPercent;
                // Only the strongest cooking mode counts, plus burning: grilled 0.6, fried 0.2,
                // burnt 0.1 gives 0.5 * 0.6 + 0.5 * 0.1 = 0.35.
                heatable.CookedPercent.Value = 0.5f * Mathf.Max(grilledPercent, friedPercent, boiledPercent, steamedPercent) + 0.5f * burntPercent;
                // Resetting to false lets the next true pass DistinctUntilChanged again;
                // HeatingSystem sets it true on each of its ticks, so each tick becomes one step.
                heatable.Heating.Value = false;
            })
            .AddTo(Disposer).AddTo(heatable.Disposer);


            //Render update only when shader has this property
            if (renderer.sharedMaterial.HasProperty(curingID)) {
                // StartWith sets the shader as soon as the entity is added. DistinctUntilChanged
                // filters only CookedPercent's own stream, so the merged events resend the value
                // even if it is unchanged. Each event is filtered to this component and mapped to
                // its CookedPercent.
                heatable.CookedPercent
                    .StartWith(heatable.CookedPercent.Value)
                    .DistinctUntilChanged()
                    .Merge(
                    EventSystem.OnEvent<DragOutsideStart>().Where(x => x.Entity.HasComponent<HeatableComponent>() 
                        && x.Entity.GetComponent<HeatableComponent>() == heatable)
                    .Select(x => x.Entity.GetComponent<HeatableComponent>().CookedPercent.Value)
                    ).Merge(
                        EventSystem.OnEvent<DragOutsideStartNonInstantiate>().Where(x => x.Entity.HasComponent<HeatableComponent>() 
                        && x.Entity.GetComponent<HeatableComponent>() == heatable)
                        .Select(x => x.Entity.GetComponent<HeatableComponent>().CookedPercent.Value)
                        ).Merge(
                        EventSystem.OnEvent<UndoPizzaIngredient>().Where(x => x.Entity.HasComponent<HeatableComponent>() 
                        && x.Entity.GetComponent<HeatableComponent>() == heatable)
                        .Select(x => x.Entity.GetComponent<HeatableComponent>().CookedPercent.Value)
                        ).Merge(
                       EventSystem.OnEvent<UndoIngredientEvent>().Where(x => x.Entity.HasComponent<HeatableComponent>() 
                       && x.Entity.GetComponent<HeatableComponent>() == heatable)
                        .Select(x => x.Entity.GetComponent<HeatableComponent>().CookedPercent.Value)
                        ).Merge(
                        EventSystem.OnEvent<RecoverIngredientEvent>().Where(x => x.Entity.HasComponent<HeatableComponent>() 
                        && x.Entity.GetComponent<HeatableComponent>() == heatable)
                        .Select(x => x.Entity.GetComponent<HeatableComponent>().CookedPercent.Value)
                        )
                    .Subscribe(p =>
                    {
                        var material = renderer.sharedMaterial;
                        // Checked again on each update because sharedMaterial is read fresh and
                        // may differ from the one tested at subscription.
                        if (material.HasProperty(curingID))
                        {
                            renderer.GetPropertyBlock(block);

                            // Doubling makes curing reach 1 at CookedPercent 0.5; 0.35 becomes
                            // 0.7.
                            float percent = Mathf.Clamp01(p * 2);

                            block.SetFloat(curingID, percent);

                            renderer.SetPropertyBlock(block);

                        }
                    }).AddTo(Disposer).AddTo(heatable.Disposer);
            }
        }).AddTo(Disposer);
    }
}
