/*
 * Resets a dish when a reset entity's stage toggle turns on. The system tracks two groups: dish
 * parts, and entities carrying both a reset component and a stage toggle. Each time the toggle of
 * a reset entity becomes true, a coroutine destroys every dish's ingredients and then every dish
 * part, one object per frame. The toggle is set back to false one frame later so that the next
 * press counts as a new change.
 */
using System.Collections;
using System.Linq;
using UniRx;
using AlphaECS;
using AlphaECS.Unity;
using Zenject;

namespace Project
{
    public class ResetDishSystem : SystemBehaviour
    {
        IGroup DishPartEntities;
        IGroup ResetDishEntities;

        [Inject]
        public DishEntities DishEntities { get; set; }

        public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
        {
            base.Initialize(eventSystem, poolManager, groupFactory);
            DishPartEntities = CreateGroup(typeof(DishPartComponent));
            // An entity joins this group only when it has both components, so reset entities
            // without a toggle are ignored.
            ResetDishEntities = CreateGroup(typeof(ResetDishComponent), typeof(StageToggle));
        }

        public override void OnEnable()
        {
            base.OnEnable();

            ResetDishEntities.OnAdd().Subscribe(
                entity =>
                {
                    var resetDish = entity.GetComponent<ResetDishComponent>();
                    var toggle = entity.GetComponent<StageToggle>();

                    // DistinctUntilChanged passes only changes, and the filter keeps only true, so
                    // one reset starts per false-to-true switch.
                    toggle.isOn.DistinctUntilChanged().Where(b => b == true).Subscribe(_ =>
                    {
                        StartCoroutine(ResetDishAsync());

                        // Reset the toggle in the next frame
                        Observable.NextFrame().Subscribe(__ =>
                        {
                            toggle.IsOn = false;
                        }).AddTo(Disposer).AddTo(resetDish.Disposer);
                    }).AddTo(Disposer).AddTo(resetDish.Disposer);
                }).AddTo(Disposer);
        }

        IEnumerator ResetDishAsync()
        {
            // Both lists are copied with ToList before the first yield, so destroying objects
            // while the coroutine runs cannot alter the sequence being walked.
            var dishPartList = DishPartEntities?.Entities.Select(e => e.GetComponent<DishPartComponent>()).ToList();
            var dishList = DishEntities?.Entities.Select(e => e.GetComponent<DishComponent>()).ToList();

            // Destroy dish ingredients 1st
            if (dishList != null)
            {
                for (int i = 0; i < dishList.Count; i++)
                {
                    for (int j = 0; j < dishList[i].Ingredients.Count; j++)
                    {
                        var ingredient = dishList[i].Ingredients[j];
                        if (ingredient != null)
                        {
                            Destroy(ingredient.gameObject); 
                            // Waits one frame after each destroyed ingredient, so a dish with 5
                            // ingredients takes 5 frames to clear.
                            yield return null;
                        }
                    }
                }
            }

            // Then destroy dish parts
            if (dishPartList != null)
            {
                for (int i = 0; i < dishPartList.Count; i++)
                {
                    if (dishPartList[i] != null)
                    {
                        Destroy(dishPartList[i].gameObject);
                    }
                    // This yields for every index, even a null part, so each list entry costs one
                    // frame.
                    yield return null;
                }
            }
        }
    }
}
