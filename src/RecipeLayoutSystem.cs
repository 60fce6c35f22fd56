/*
 * Lays out a food menu's recipe pages by moving each recipe container either to an anchor or off
 * screen, driven by one reactive page index. Turn-page buttons and bookmarks change the index
 * through TryTurnPage, which clamps it. Each change publishes FoodMenuPageTurnedEvent, repositions
 * recipes while the menu is ordering, plays enable or disable animations on the turn buttons, and
 * flips each bookmark to the side of its target recipe. Opening a menu resets the index to 0 and
 * sets IsOrdering. When IsOrdering turns false, the recipes are sent off screen. Anchors are kept
 * in a list sorted by their index, so a recipe that is d pages ahead of the current page sits at
 * anchor d.
 */
using AlphaECS;
using AlphaECS.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.EventSystems;

public class RecipeLayoutSystem : SystemBehaviour
{
   /// <summary>
   /// The highest recipe Index plus one, not the number of entities. For example, indices 0 to 4
   /// give 5. LINQ Max throws on an empty group, so this needs at least one recipe container.
   /// </summary>
   private int recipeCount { get { return recipes.Entities.Max(e => e.GetComponent<RecipeContainerComponent>().Index) + 1; } }
   /// <summary>
   /// 0 for an even count and 1 for an odd one. For example, a count of 5 gives 1.
   /// </summary>
   private int recipeRemainder { get { return recipeCount % 2; } }

   private IGroup recipes;
   private IGroup turnPageButtons;
   private IGroup recipeAnchors;
   private IGroup foodMenus;
   private IGroup bookmarks;

   /// <summary>
   /// Starts at -1, so no recipe is at or ahead of the page until a menu opens. A ReactiveProperty
   /// replays its current value to each new subscriber, so the subscriptions in OnEnable receive -1
   /// straight away.
   /// </summary>
   [SerializeField] private IntReactiveProperty recipeIndex = new IntReactiveProperty(-1);

   /// <summary>
   /// The groups are created here, before OnEnable subscribes to them.
   /// </summary>
   public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
   {
      base.Initialize(eventSystem, poolManager, groupFactory);

      recipes = CreateGroup(new HashSet<Type>() { typeof(RecipeContainerComponent) });
      turnPageButtons = CreateGroup(new HashSet<Type>() { typeof(FoodMenuTurnPageButton), typeof(Animator) });
      recipeAnchors = CreateGroup(new HashSet<Type>() { typeof(RecipeAnchorComponent) });
      foodMenus = CreateGroup(new HashSet<Type>() { typeof(FoodMenuComponent), typeof(Animator) });
      bookmarks = CreateGroup(new HashSet<Type>() { typeof(BookmarkComponent), typeof(ViewComponent) });
   }

   public override void OnEnable()
   {
      base.OnEnable();

      // Filled as anchors are added and read by every recipe subscription. The closures capture
      // the variable, so they see each re-sorted list.
      var anchors = new List<RecipeAnchorComponent>();
      var fadeToBlackTime = TimeSpan.FromSeconds(1.5f);
      // A fixed world position used to hide recipes.
      var offScreenPosition = new Vector3(10.0f, 0.0f, 0.0f);

      // handles comm with other systems and animations
      recipeIndex.DistinctUntilChanged()
                 .Subscribe(_ => EventSystem.Publish(new FoodMenuPageTurnedEvent()))
                 .AddTo(Disposer);

      // Wires up each food menu: it resets the page on open, and it places or hides each recipe
      // added after the menu.
      foodMenus.OnAdd().Subscribe(entity =>
      {
         var foodMenu = entity.GetComponent<FoodMenuComponent>();
         var animator = entity.GetComponent<Animator>();

         // when the food menu opens, return to the 0 page
         EventSystem.OnEvent<AnimatorStateEvent>()
                    .Where(evt => evt.Animator == animator &&
                                  evt.State == AnimatorState.State &&
                                  evt.PathHash == FoodMenuHashes.IdleOpen)
                    .ObserveOnMainThread()
                    .Subscribe(_ => recipeIndex.SetValueAndForceNotify(0))
                    .AddTo(Disposer);

         // Same filter as above but without ObserveOnMainThread. Recipe placement below ignores
         // index changes while IsOrdering is false.
         EventSystem.OnEvent<AnimatorStateEvent>()
                    .Where(e => e.Animator == animator &&
                                e.State == AnimatorState.State &&
                                e.PathHash == FoodMenuHashes.IdleOpen)
                    .Subscribe(_ => foodMenu.IsOrdering.Value = true)
                    .AddTo(Disposer)
                    .AddTo(foodMenu.Disposer);

         // put all the recipes off the screen when done ordering
         recipes.OnAdd().Subscribe(rc =>
         {
            // Each recipe gets subscriptions tied to this particular menu, and they are disposed
            // with the recipe, the menu, or the system.
            var recipe = rc.GetComponent<RecipeContainerComponent>();

            foodMenu.IsOrdering
                    .DistinctUntilChanged()
                    .Where(b => !b)
                    .Subscribe(_ => recipe.transform.position = offScreenPosition)
                    .AddTo(recipe.Disposer)
                    .AddTo(foodMenu.Disposer)
                    .AddTo(Disposer);

            // Offset, in pages, of this recipe from the current page. It is shared across this
            // recipe's notifications.
            var difference = 0;

            recipeIndex.Where(_ => foodMenu.IsOrdering.Value)
                       .Subscribe(i =>
                       {
                          // trying to stop weird visual glitches when teleporting the recipes over and over
                          if (recipe.Index >= i)  
                             difference = recipe.Index - i;
                          else                    
                             difference = recipeCount + recipe.Index - i;

                          // Example: with page 2 and 2 anchors, recipe 3 has offset 1 and goes to
                          // anchor 1, while recipe 4 has offset 2 and is hidden.
                          if (difference < anchors.Count && recipe.Index >= i)
                          {
                             recipe.transform.position = anchors[difference].transform.position;
                             // The portrait offset follows the anchor slot, not the recipe.
                             recipe.CharacterPortraitOffset = anchors[difference].CharacterPortraitOffset;
                          }
                          else
                          {
                             recipe.transform.position = offScreenPosition;
                          }
                       })
                       .AddTo(recipe.Disposer)
                       .AddTo(foodMenu.Disposer)
                       .AddTo(Disposer);

         })
         .AddTo(Disposer)
         .AddTo(foodMenu.Disposer);
      })
      .AddTo(Disposer);

      // Each turn button tracks whether it is enabled and animates only when that state flips.
      turnPageButtons.OnAdd().Subscribe(tpb =>
      {
         var turnPageButton = tpb.GetComponent<FoodMenuTurnPageButton>();
         var animator = tpb.GetComponent<Animator>();
         bool enable = false;
         // The target is the page plus PagesToTurn times the anchor count. For example, index 2,
         // PagesToTurn -1 and 2 anchors give 0. The starting enable value is set without playing
         // any animation.
         int targetPage = recipeIndex.Value + turnPageButton.PagesToTurn * recipeAnchors.Entities.Count;

         if (targetPage < 0 || targetPage >= this.recipeCount)
            enable = false;
         else
            enable = true;

         // Skip(1) drops the replayed current value, so animations play only on actual page
         // changes.
         recipeIndex.DistinctUntilChanged()
                    .Skip(1)
                    .Subscribe(i =>
                    {
                       targetPage = i + turnPageButton.PagesToTurn * recipeAnchors.Entities.Count;

                       if (targetPage < 0 || targetPage >= recipeCount)
                       {
                          if (enable == true)
                          {
                             // Layer 0, normalized time 0: the state restarts from its beginning.
                             animator.Play(EnablableStateHashes.Disabling, 0, 0);
                             enable = false;
                          }
                       }
                       else
                       {
                          if (enable == false)
                          {
                             animator.Play(EnablableStateHashes.Enabling, 0, 0);
                             enable = true;
                          }
                       }
                    })
                    .AddTo(turnPageButton.Disposer)
                    .AddTo(Disposer);

         // Clicks are not gated by the enable flag. TryTurnPage clamps instead: with count 5,
         // index 3, PagesToTurn 1 and 2 anchors, the target 5 becomes 4.
         turnPageButton.OnPointerClickAsObservable()
                       .Subscribe(e =>
                       {
                          TryTurnPage(recipeIndex.Value + turnPageButton.PagesToTurn * recipeAnchors.Entities.Count);
                          EventSystem.Publish(new AudioEvent() { EventName = "uiClick", Options = new AudioOptions() { PlayType = PlayType.Play, PlayDuringFade = true } });
                       })
                       .AddTo(turnPageButton.Disposer)
                       .AddTo(Disposer);
      })
      .AddTo(Disposer);

      // Duplicate anchors are ignored. The list is re-sorted by Index.Value on each add, so anchor
      // 0 is the slot for the current page.
      recipeAnchors.OnAdd().Subscribe(rta =>
      {
         var anchor = rta.GetComponent<RecipeAnchorComponent>();

         if (anchors.Contains(anchor) == false)
         {
            anchors.Add(anchor);
            anchors = anchors.OrderBy(a => a.Index.Value).ToList();
         }
      })
      .AddTo(Disposer);

      // Bookmarks jump to their recipe and flip their x position to point toward it.
      bookmarks.OnAdd().Subscribe(entity =>
      {
         var bookmark = entity.GetComponent<BookmarkComponent>();
         var view = entity.GetComponent<ViewComponent>();

         // clicking the bookmark moves the menu to that page
         bookmark.OnPointerClickAsObservable().Subscribe(_ =>
         {
            // Targets the page one before the recipe, so the recipe lands at offset 1. For
            // example, recipe 3 gives page 2, and recipe 0 gives -1, which clamps to 0.
            TryTurnPage(bookmark.TargetRecipe.Index - 1);
            EventSystem.Publish(new AudioEvent() { EventName = "uiClick", Options = new AudioOptions() { PlayType = PlayType.Play, PlayDuringFade = true } });
         })
         .AddTo(Disposer)
         .AddTo(bookmark.Disposer);

         // Read once and reused, so only the sign of x changes and y and z are kept.
         var localPosition = view.Transforms[0].localPosition; // need to preserve z

         // flip x if bookmark is pointing the other way
         recipeIndex.DistinctUntilChanged().Subscribe(i =>
         {
            float absolutePositionX = Mathf.Abs(localPosition.x);

            // Positive x when the target recipe is at or ahead of the current page, negative x
            // when it lies behind.
            if (bookmark.TargetRecipe.Index >= i)
               localPosition = new Vector3(absolutePositionX, localPosition.y, localPosition.z);
            else
               localPosition = new Vector3(-absolutePositionX, localPosition.y, localPosition.z);

            view.Transforms[0].localPosition = localPosition;
         })
         .AddTo(Disposer)
         .AddTo(bookmark.Disposer);
      })
      .AddTo(Disposer);
   }

   /// <summary>
   /// With an even count the maximum is count - 2, so a full pair stays visible. For example, count
   /// 6 gives 0 to 4, and count 5 gives 0 to 4.
   /// </summary>
   private void TryTurnPage(int targetPage)
   {
      if (recipeRemainder == 0)
         targetPage = Mathf.Clamp(targetPage, 0, recipeCount - 2); // only flip pairs, must turn in unison
      else
         targetPage = Mathf.Clamp(targetPage, 0, recipeCount - 1); // only flip as far as we have recipes

      recipeIndex.Value = targetPage;
   }
}
