/*
 * Chooses which inventory the food and shelves layouts show, based on three unlock flags: the
 * ingredients bundle, the smoothie bundle and vegetarian mode. Any change to one flag re-reads all
 * three and assigns one of the serialized global inventories to each layout. Veggie-mode events
 * from the stream system also set the vegetarian flag, so toggling that mode goes through the same
 * selection. Each inventory's value is copied at selection time, so a later change to a source
 * property only shows once a flag changes again.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using TMPro;
using UniRx;
using Zenject;
using AlphaECS;
using AlphaECS.Unity;

public class FridgeInventorySystem : SystemBehaviour
{

    /// <summary>
    /// Injected by Zenject; it provides the veggie-mode stream subscribed to below.
    /// </summary>
    [Inject]
    private StreamSystem StreamSystem { get; set; }


    //data proxies
    public DataProxy IngredientsBundle;
    public DataProxy SmoothieBundle;
    public DataProxy VegetarianMode;

    public InventoryLayoutComponent FoodInventoryLayout;
    public InventoryLayoutComponent ShelvesInventoryLayout;

    /// <summary>
    /// Each pair holds the vegetarian and the omnivorous inventory for one combination of bundle
    /// unlocks. All eight are read by the selection below.
    /// </summary>
    public GlobalInventoryReactiveProperty AllFoodLockedVegetarian;
    public GlobalInventoryReactiveProperty AllFoodLockedOmnivorous;

    public GlobalInventoryReactiveProperty IngredientsUnlockedVegetarian;
    public GlobalInventoryReactiveProperty IngredientsUnlockedOmnivorous;

    public GlobalInventoryReactiveProperty SmoothieUnlockedVegetarian;
    public GlobalInventoryReactiveProperty SmoothieUnlockedOmnivorous;

    public GlobalInventoryReactiveProperty AllFoodUnlockedVegetarian;
    public GlobalInventoryReactiveProperty AllFoodUnlockedOmnivorous;

    /// <summary>
    /// The shelves ignore vegetarian mode and depend only on whether both bundles are unlocked.
    /// </summary>
    public GlobalInventoryReactiveProperty ShelvesFoodLocked;
    public GlobalInventoryReactiveProperty ShelvesAllFoodUnlocked;

    public override void OnEnable()
    {
        base.OnEnable();

        // Each flag is deduplicated, so writing the same value again does not re-run the
        // selection. The emitted value is ignored, and the current values of all three flags are
        // read instead.
        Observable.Merge(Observable.Merge(IngredientsBundle.HasUnlocked.DistinctUntilChanged(), SmoothieBundle.HasUnlocked.DistinctUntilChanged()), VegetarianMode.HasUnlocked.DistinctUntilChanged())
            .Subscribe(hu =>
            {
                // The shelves get the full set only when both bundles are unlocked; every other
                // combination shows the locked shelves.
                if(IngredientsBundle.HasUnlocked.Value && SmoothieBundle.HasUnlocked.Value)
                {
                    ShelvesInventoryLayout.Inventory.Value = ShelvesAllFoodUnlocked.Value;
                }
                else
                {
                    ShelvesInventoryLayout.Inventory.Value = ShelvesFoodLocked.Value;
                }

                // The eight branches cover every combination of the three flags, so exactly one
                // food inventory is assigned. For example, ingredients unlocked, smoothie locked
                // and vegetarian on selects IngredientsUnlockedVegetarian.
                if(IngredientsBundle.HasUnlocked.Value && SmoothieBundle.HasUnlocked.Value && VegetarianMode.HasUnlocked.Value)
                {
                    FoodInventoryLayout.Inventory.Value = AllFoodUnlockedVegetarian.Value;
                }
                else if(IngredientsBundle.HasUnlocked.Value && SmoothieBundle.HasUnlocked.Value && VegetarianMode.HasUnlocked.Value == false)
                {
                    FoodInventoryLayout.Inventory.Value = AllFoodUnlockedOmnivorous.Value;
                }
                else if (IngredientsBundle.HasUnlocked.Value && SmoothieBundle.HasUnlocked.Value == false && VegetarianMode.HasUnlocked.Value)
                {
                    FoodInventoryLayout.Inventory.Value = IngredientsUnlockedVegetarian.Value;
                }
                else if(IngredientsBundle.HasUnlocked.Value && SmoothieBundle.HasUnlocked.Value == false && VegetarianMode.HasUnlocked.Value == false)
                {
                    FoodInventoryLayout.Inventory.Value = IngredientsUnlockedOmnivorous.Value;
                }
                else if (IngredientsBundle.HasUnlocked.Value == false && SmoothieBundle.HasUnlocked.Value && VegetarianMode.HasUnlocked.Value)
                {
                    FoodInventoryLayout.Inventory.Value = SmoothieUnlockedVegetarian.Value;
                }
                else if(IngredientsBundle.HasUnlocked.Value == false && SmoothieBundle.HasUnlocked.Value && VegetarianMode.HasUnlocked.Value == false)
                {
                    FoodInventoryLayout.Inventory.Value = SmoothieUnlockedOmnivorous.Value;
                }
                else if(IngredientsBundle.HasUnlocked.Value == false && SmoothieBundle.HasUnlocked.Value == false && VegetarianMode.HasUnlocked.Value)
                {
                    FoodInventoryLayout.Inventory.Value = AllFoodLockedVegetarian.Value;
                }
                else if(IngredientsBundle.HasUnlocked.Value == false && SmoothieBundle.HasUnlocked.Value == false && VegetarianMode.HasUnlocked.Value == false)
                {
                    FoodInventoryLayout.Inventory.Value = AllFoodLockedOmnivorous.Value;
                }
            }).AddTo(Disposer);


        // Writing the flag here feeds the merged subscription above, which then reselects the food
        // inventory if the value changed.
        StreamSystem.VeggieModeStream.Subscribe(e =>
        {
            VegetarianMode.HasUnlocked.Value = e.Enabled;

        }).AddTo(Disposer);


        
    }


}
