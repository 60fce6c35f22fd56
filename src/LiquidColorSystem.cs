/*
 * Tints liquid renderers from the ingredients absorbed into a processed liquid. When an item is
 * absorbed, the list of distinct item colours is rebuilt and TargetColor is blended towards the
 * new item's colour by that item's share of the total volume. Whenever CurrentColor changes, every
 * liquid renderer receives that colour plus up to three item colours through one shared
 * MaterialPropertyBlock.
 */
using System.Collections.Generic;
using System.Linq;
using AlphaECS;
using AlphaECS.Unity;
using UniRx;
using UnityEngine;
using Zenject;

public class LiquidColorSystem : SystemBehaviour
{
    IGroup liquids;

    /// <summary>
    /// One block is reused for every renderer, and SetLiquidColors reloads it from each renderer
    /// before writing.
    /// </summary>
    MaterialPropertyBlock propertyBlock;

    int mainLiquidColorID;
    int liquidColor1ID;
    int liquidColor2ID;
    int liquidColor3ID;

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);

        liquids = CreateGroup(new HashSet<System.Type>
        {
            typeof(ProcessedLiquidComponent)
        });

        mainLiquidColorID = Shader.PropertyToID("_MainColor");
        liquidColor1ID = Shader.PropertyToID("_Color1");
        liquidColor2ID = Shader.PropertyToID("_Color2");
        liquidColor3ID = Shader.PropertyToID("_Color3");

        propertyBlock = new MaterialPropertyBlock();
    }

    public override void OnEnable()
    {
        base.OnEnable();

        // Item colours are stored at half alpha, while the blended target colour is forced fully
        // opaque.
        var liquidAlpha1 = 1f;
        var liquidAlpha2 = 0.5f;
        // Transparent white fills any shader slot for which no item colour exists.
        var defaultLiquidColor = new Color(1f, 1f, 1f, 0f);

        liquids.OnAdd().Subscribe(entity =>
        {
            var foodLiquidComponent = entity.GetComponent<ProcessedLiquidComponent>();

            foodLiquidComponent.CurrentColor.DistinctUntilChanged().Subscribe(
            (color) =>
            {
                foreach (var renderer in foodLiquidComponent.LiquidRenderers)
                {
                    // Item colours are read at the moment CurrentColor changes. Only the first
                    // three are passed, so colours past the third are not shown.
                    SetLiquidColors(renderer, color, foodLiquidComponent.ItemColors.Count <= 0 ? defaultLiquidColor : foodLiquidComponent.ItemColors[0], foodLiquidComponent.ItemColors.Count <= 1 ? defaultLiquidColor : foodLiquidComponent.ItemColors[1], foodLiquidComponent.ItemColors.Count <= 2 ? defaultLiquidColor : foodLiquidComponent.ItemColors[2]);
                }
            }).AddTo(foodLiquidComponent.Disposer).AddTo(Disposer);

            foodLiquidComponent.Absorber.Items.ObserveAdd()
                .Select(x => x.Value)
                .Subscribe((GameObject addedItem) =>
                {
                    var sliceComponent = addedItem.GetComponent<SliceComponent>();
                    // This is the new item's remaining fraction; for example, a volume of 0.5 out
                    // of a starting 1 gives 0.5.
                    var floodedAmount = sliceComponent.Volume.Value / sliceComponent.StartingVolume;
                    var targetColor = addedItem.GetComponent<ColorComponent>().BlenderColor.Value;

                    var floodLiquidabsorbableObjectAmount = 0f;

                    foodLiquidComponent.ItemColors.Clear();
                    foreach (var item in foodLiquidComponent.Absorber.Items)
                    {
                        var sliceComponentForLoop = item.GetComponent<SliceComponent>();
                        var itemColor = item.GetComponent<ColorComponent>().BlenderColor.Value;

                        // Sums that fraction over every held item, the new one included.
                        floodLiquidabsorbableObjectAmount += sliceComponentForLoop.Volume.Value / sliceComponentForLoop.StartingVolume;

                        itemColor.a = liquidAlpha2;
                        // Alpha is set before the duplicate check, so items whose colours differ
                        // only in alpha count as one colour.
                        if (!foodLiquidComponent.ItemColors.Contains(itemColor))
                        {
                            foodLiquidComponent.ItemColors.Add(itemColor);
                        }
                    }

                    // The new item is weighted by its share of the held volume. With earlier items
                    // totalling 1.0 and the new one at 0.5, t is 0.5 / 1.5, about 0.33.
                    foodLiquidComponent.TargetColor.Value = Color.Lerp(foodLiquidComponent.TargetColor.Value, targetColor, floodedAmount / floodLiquidabsorbableObjectAmount);

                    var newColor = foodLiquidComponent.TargetColor.Value;
                    newColor.a = liquidAlpha1;
                    foodLiquidComponent.TargetColor.Value = newColor;

                }).AddTo(Disposer).AddTo(foodLiquidComponent.Disposer);
        }).AddTo(Disposer);
    }

    private void SetLiquidColors(Renderer renderer, Color mainColor, Color itemColor1, Color itemColor2, Color itemColor3)
    {
        // Reading the renderer's existing block first keeps any other overrides it already
        // carries.
        renderer.GetPropertyBlock(propertyBlock);

        propertyBlock.SetColor(mainLiquidColorID, mainColor);
        propertyBlock.SetColor(liquidColor1ID, itemColor1);
        propertyBlock.SetColor(liquidColor2ID, itemColor2);
        propertyBlock.SetColor(liquidColor3ID, itemColor3);

        renderer.SetPropertyBlock(propertyBlock);
    }
}
