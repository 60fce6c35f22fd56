/*
 * Keeps each recipe entity's level in step with the player's level and unlocks recipe items whose
 * level requirement is met. Player level changes are written to every recipe's LevelUpComponent,
 * and newly added recipes take the current level. Each recipe item, one frame after being added,
 * waits for the first added recipe with the same RecipeName and then tracks that recipe's level to
 * set IsUnlocked. IsUnlocked in turn drives IsInteractable when the item has an
 * InteractableComponent.
 */
using AlphaECS;
using AlphaECS.Unity;
using UniRx;
using Zenject;

public class RecipeProgressionSystem : SystemBehaviour
{
   [Inject] private GameDataSystem GameDataSystem;

   private IGroup recipes;
   private IGroup recipeItems;
   private IGroup recipeMenuItems;

   public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
   {
      base.Initialize(eventSystem, poolManager, groupFactory);

      recipes = CreateGroup(typeof(LevelUpComponent), typeof(RecipeTagComponent), typeof(PlayerDataComponent));
      recipeItems = CreateGroup(typeof(ViewComponent), typeof(RecipeTagComponent), typeof(LevelRequirementComponent), typeof(UnlockableComponent));
   }

   public override void OnEnable()
   {
      base.OnEnable();

      GameDataSystem.PlayerLevel.DistinctUntilChanged().Subscribe(level =>
      {
         // Pushes the new level onto every recipe currently in the group.
         recipes.Entities.ForEachRun(e => e.GetComponent<LevelUpComponent>().Level.Value = level);
      })
      .AddTo(Disposer);

      recipes.OnAdd().Subscribe(entity =>
      {
         var levelUp = entity.GetComponent<LevelUpComponent>();

         // Recipes added after a level change still start at the player's current level.
         levelUp.Level.Value = GameDataSystem.PlayerLevel.Value;
      })
      .AddTo(Disposer);

      // Handling is deferred by one frame after each item is added.
      recipeItems.OnAdd()
                 .DelayFrame(1)
                 .Subscribe(entity =>
      {
         var view = entity.GetComponent<ViewComponent>();
         var recipeTag = entity.GetComponent<RecipeTagComponent>();
         var levelRequirement = entity.GetComponent<LevelRequirementComponent>();
         var unlockable = entity.GetComponent<UnlockableComponent>();
         var interactable = entity.GetComponent<InteractableComponent>();

         // InteractableComponent is optional, so items without it only get their unlock state
         // tracked.
         if (interactable != null)
         {
            unlockable.IsUnlocked.DistinctUntilChanged()
                                 .StartWith(unlockable.IsUnlocked.Value)
                                 .Subscribe(isUnlocked => interactable.IsInteractable.Value = isUnlocked)
                                 .AddTo(Disposer);
         }

         // FirstOrDefault takes the first matching recipe and then ends the wait.
         recipes.OnAdd()
                .Where(e => e.GetComponent<RecipeTagComponent>().RecipeName == recipeTag.RecipeName)
                .FirstOrDefault()
                .Subscribe(e =>
         {
            var levelUp = e.GetComponent<LevelUpComponent>();

            // StartWith applies the current level immediately. An item is unlocked when level is
            // at least RequiredLevel; for example, level 3 with a requirement of 5 stays locked.
            levelUp.Level.DistinctUntilChanged()
                         .StartWith(levelUp.Level.Value)
                         .Subscribe(level => unlockable.IsUnlocked.Value = level >= levelRequirement.RequiredLevel)
                         .AddTo(Disposer)
                         .AddTo(view.Disposer)
                         .AddTo(levelUp.Disposer);
         })
         .AddTo(Disposer)
         .AddTo(view.Disposer);
      })
      .AddTo(Disposer);
   }
}
