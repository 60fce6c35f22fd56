/*
 * Handles recipe picks on a food menu and turns them into dish orders. Clicking a recipe once
 * selects it and publishes RecipeSelectedEvent. Clicking the same recipe again, or letting a
 * two-second timer run out, calls OrderRecipe, which advances that recipe's stage, spawns a dish
 * and publishes RecipeOrderedEvent. The pick lives in the shared selectedRecipe field, which is
 * cleared by ordering, by a food menu closing or by a page turn. The timer restarts whenever a
 * character portrait becomes visible or a recipe is selected, and is cancelled once every portrait
 * is hidden.
 */
using System;
using System.Linq;
using AlphaECS;
using AlphaECS.Unity;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

public class RecipeSelectionSystem : SystemBehaviour
{
    /// <summary>
    /// Scene object that supplies the dish prefab, the parent transform for new dishes and the
    /// current customer read by OrderRecipe.
    /// </summary>
    [SerializeField]
    private FoodOrderComponent FoodOrderComponent;

    [Inject]
    private StreamSystem StreamSystem;

    private IGroup recipes;
    private IGroup foodMenus;
    private IGroup selectionButtons;

    /// <summary>
    /// The recipe currently picked, or null when none; every handler in OnEnable and OrderRecipe
    /// reads or clears this one field.
    /// </summary>
    private IEntity selectedRecipe;

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);
        // Recipes need a StageNavigationComponent because the switch check and OrderRecipe both
        // read or write its CurrentStage.
        recipes = CreateGroup(typeof(RecipeTagComponent), typeof(StageNavigationComponent));
        foodMenus = CreateGroup(typeof(FoodMenuComponent), typeof(Animator));
        selectionButtons = CreateGroup(typeof(CharacterPortraitComponent), typeof(Animator));
    }

    public override void OnEnable()
    {
        base.OnEnable();

        // Each recipe that joins the group gets its own click subscription, tied to both the
        // recipe's and the system's Disposer so it ends with whichever is disposed first.
        recipes.OnAdd().Subscribe(entity =>
        {
            RecipeTagComponent recipe = entity.GetComponent<RecipeTagComponent>();

            recipe
                .OnPointerClickAsObservable()
                .DelayFrame(
                    3)
                .Subscribe(evt =>
                {
                    // If any food menu's base layer is in its Closing or NotInteractable state,
                    // the click does nothing.
                    if (foodMenus
                        .Entities
                        .Any(e => e.GetComponent<Animator>().State(FoodMenuLayerInts.BaseLayer) == FoodMenuHashes.Closing
                                  || e.GetComponent<Animator>().State(FoodMenuLayerInts.BaseLayer) == FoodMenuHashes.NotInteractable))
                    {
                        return;
                    }

                    if (selectedRecipe != null && selectedRecipe != entity)
                    {
                        StageNavigationComponent navigationComponent = selectedRecipe.GetComponent<StageNavigationComponent>();

                        var currentStage = navigationComponent.CurrentStage.Value;
                        // Switching is refused unless the previous recipe is back at Step.None and
                        // Stage.Stage1, the state ResetRecipes writes; a recipe left at Step2 and
                        // Stage1, for example, keeps the selection locked until a reset.
                        if (currentStage.Step != Step.None ||
                            navigationComponent.CurrentStage.Value.Stage != Stage.Stage1)
                        {
                            return;
                        }

                        EventSystem.Publish(new RecipeSelectedEvent(recipe.transform));
                        selectedRecipe = entity;
                    }
                    else if (selectedRecipe == entity)
                    {
                        // A second click on the already selected recipe orders it at once instead
                        // of waiting for the timer.
                        OrderRecipe();
                    }
                    else if (selectedRecipe == null)
                    {
                        // Only a selection made from an empty state plays this sound; the switch
                        // branch above publishes the event without audio.
                        EventSystem.Publish(new AudioEvent()
                        {
                            EventName = "menu/characterPop/open",
                            Options = new AudioOptions
                            {
                                PlayType = PlayType.Play,
                                PlayDuringFade = true
                            }
                        });

                        EventSystem.Publish(new RecipeSelectedEvent(recipe.transform));
                        selectedRecipe = entity;
                    }
                })
                .AddTo(recipe.Disposer)
                .AddTo(Disposer);
        })
            .AddTo(Disposer);

        foodMenus.OnAdd().Subscribe(entity =>
        {
            FoodMenuComponent component = entity.GetComponent<FoodMenuComponent>();

            // DistinctUntilChanged with Where(b => b) fires once per change into the closed state
            // and drops the selection there.
            component.IsClosed
                .DistinctUntilChanged()
                .Where(b => b)
                .Subscribe(_ => selectedRecipe = null)
                .AddTo(Disposer)
                .AddTo(component.Disposer);
        })
            .AddTo(Disposer);

        // A page turn also drops the selection, so the next click on any recipe counts as a first
        // selection.
        EventSystem.OnEvent<FoodMenuPageTurnedEvent>().Subscribe(_ =>
        {
            selectedRecipe = null;
        })
            .AddTo(Disposer);

        // One timer handle shared by every portrait subscription below, so only one auto-order
        // countdown is pending at a time.
        IDisposable recipeTimer = null;

        TimeSpan timerTime = TimeSpan.FromSeconds(2);

        selectionButtons.OnAdd().Subscribe(entity =>
        {
            CharacterPortraitComponent characterPortrait = entity.GetComponent<CharacterPortraitComponent>();
            Animator animator = entity.GetComponent<Animator>();

            // A portrait becoming visible or any RecipeSelectedEvent restarts the countdown;
            // ThrottleFirstFrame(1) passes only the first signal in a frame, so both sources
            // arriving together start the timer once.
            characterPortrait.SpriteRenderer
                .OnBecameVisibleAsObservable()
                .Select(_ => true)
                .Merge(
                    EventSystem
                        .OnEvent<RecipeSelectedEvent>()
                        .Select(_ => true))
                .ThrottleFirstFrame(
                    1)
                .Subscribe(_ =>
                {
                    // Disposing the previous timer first means the order fires two seconds after
                    // the latest signal, not the earliest.
                    if (recipeTimer != null)
                    {
                        recipeTimer.Dispose();
                    }

                    // If the selection was cleared before the two seconds pass, OrderRecipe
                    // returns without doing anything.
                    recipeTimer = Observable.Timer(timerTime)
                        .Subscribe(_2 => OrderRecipe()).AddTo(Disposer);
                })
                .AddTo(Disposer)
                .AddTo(characterPortrait.Disposer);

            // The cancel side reacts to this portrait going off-screen or its animator reporting
            // the Minimizing state, and runs its checks on the main thread.
            characterPortrait.SpriteRenderer
                .OnBecameInvisibleAsObservable()
                .Select(_ => true)
                .Merge(
                    EventSystem
                        .OnEvent<AnimatorStateEvent>()
                        .Where(evt => evt.Animator == animator &&
                                      evt.State == AnimatorState.State &&
                                      evt.PathHash == CharacterPortraitStates.Minimizing)
                        .Select(_ => true))
                .ThrottleFirstFrame(
                    1)
                .ObserveOnMainThread()
                .Subscribe(_ =>
                {
                    // Cancelling happens only when no portrait in the group is still visible, so
                    // hiding one of several portraits leaves the countdown running.
                    if (selectionButtons.Entities.All(e => !e.GetComponent<CharacterPortraitComponent>().SpriteRenderer.isVisible)
                        && recipeTimer != null)
                    {
                        recipeTimer.Dispose();
                    }
                })
                .AddTo(Disposer)
                .AddTo(characterPortrait.Disposer);
        })
            .AddTo(Disposer);
    }

    /// <summary>
    /// Places the order for selectedRecipe and ends the selection; it is reached from a repeat
    /// click or from the portrait timer.
    /// </summary>
    private void OrderRecipe()
    {
        if (selectedRecipe == null)
        {
            return;
        }

        // Preference.Stages[1] is the second configured entry, so Stages needs at least two;
        // unless it is Step.None and Stage.Stage1, moving to it makes the switch check in OnEnable
        // refuse other recipes.
        var stageDependency = selectedRecipe.GetComponent<StageNavigationComponent>()
            .Preference
            .Stages[1];

        selectedRecipe.GetComponent<StageNavigationComponent>()
            .CurrentStage
            .Value = new StepStage(stageDependency.Step, stageDependency.Stage);

        GameObject newDish = PrefabFactory.Instantiate(FoodOrderComponent.DishPrefab,
            FoodOrderComponent.transform,
            true);
        DishComponent dishComponent = newDish.GetComponent<DishComponent>();
        dishComponent.Recipe = selectedRecipe.GetComponent<RecipeTagComponent>().RecipeName;
        // The dish records the recipe name and the customer current at order time.
        dishComponent.Customer = FoodOrderComponent.Customer.Value;

        EventSystem.Publish(new AudioEvent()
        {
            EventName = "uiClick",
            Options = new AudioOptions()
            {
                PlayType = PlayType.Play,
                PlayDuringFade = true
            }
        });

        EventSystem.Publish(new RecipeOrderedEvent()
        {
            Recipe = selectedRecipe,
            Dish = newDish.transform
        });

        // Clearing comes last so the RecipeOrderedEvent above still carries the ordered recipe.
        selectedRecipe = null;
    }
}

public static class FoodMenuLayerInts
{
    /// <summary>
    /// Layer index 0, passed to the Animator State call to read the food menu's base layer.
    /// </summary>
    public static int BaseLayer = 0;
}

public static class CharacterPortraitStates
{
    /// <summary>
    /// Each value hashes a full "layer.state" path so it can be compared with an animator state's
    /// path hash; RecipeSelectionSystem matches Minimizing against PathHash.
    /// </summary>
    public static int Enabled = Animator.StringToHash(CharacterPortraitLayerStrings.ActivatingDeactivating + ".Enabled");
    public static int Disabled = Animator.StringToHash(CharacterPortraitLayerStrings.ActivatingDeactivating + ".Disabled");
    public static int Activating = Animator.StringToHash(CharacterPortraitLayerStrings.MaximizingMinimizing + ".Activating");
    public static int Deactivating = Animator.StringToHash(CharacterPortraitLayerStrings.MaximizingMinimizing + ".Deactivating");
    public static int Maximizing = Animator.StringToHash(CharacterPortraitLayerStrings.MaximizingMinimizing + ".Maximizing");
    public static int Minimizing = Animator.StringToHash(CharacterPortraitLayerStrings.MaximizingMinimizing + ".Minimizing");
    public static int Maximized = Animator.StringToHash(CharacterPortraitLayerStrings.MaximizingMinimizing + ".Maximized");
}
