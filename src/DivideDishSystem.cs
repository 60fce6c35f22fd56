/*
 * Splits a dish into parts when a stage toggle turns on. For each entity carrying both
 * DivideDishComponent and StageToggle, every distinct isOn value is handled. On true, the dish's
 * non-null ingredients are spread over newly spawned dish parts, either one per part or by angular
 * sector around the Center. Parts with no usable piece are destroyed. Kept parts get a blended
 * colour and are pruned from the list once destroyed. Each part's PercentageRemaining then
 * rescales its liquids and creams. One frame after every handled value, IsOn is set back to false.
 */
using System.Linq;
using AlphaECS;
using AlphaECS.Unity;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using Zenject;

public class DivideDishSystem : SystemBehaviour
{
    /// <summary>
    /// Injected source of the dish that gets divided.
    /// </summary>
    [Inject]
    public DishEntities DishEntities { get; set; }

    private IGroup DivideDishEntities;

    public DivideDishSystem() { }

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);
        // Both component types are required, so the GetComponent calls on add find each of them.
        DivideDishEntities = CreateGroup(new System.Collections.Generic.HashSet<System.Type>
        {
            typeof (DivideDishComponent),
            typeof (StageToggle)
        });
    }

    public override void OnEnable()
    {
        base.OnEnable();
        DivideDishEntities.OnAdd()
        .Subscribe(entity =>
        {
            var divideDish = entity.GetComponent<DivideDishComponent>();
            var toggle = entity.GetComponent<StageToggle>();

            // DistinctUntilChanged stops a repeated value from dividing the same dish again.
            toggle.isOn
            .DistinctUntilChanged()
            .Subscribe(isOn =>
            {
                if (isOn)
                {
                    var dish = DishEntities.GetDishAsync();
                    // Null entries are dropped and the list is replaced, so the index-based
                    // assignment below sees only real ingredients.
                    dish.Ingredients = dish.Ingredients.Where(x => x != null).ToList();
                    if (dish.Ingredients.Count > 0)
                    {
                        //creat the dish part
                        for (var i = 0; i < divideDish.Count; i++)
                        {
                            // A part without DishPartComponent stays in the scene but is skipped.
                            // DishParts can therefore hold fewer than Count new entries.
                            var dishPart = PrefabFactory.Instantiate(divideDish.DishPartPrefab, divideDish.Container, true);
                            dishPart.transform.position = divideDish.Center.position;
                            var dishPartComponent = dishPart.GetComponent<DishPartComponent>();
                            if (dishPartComponent == null)
                            {
                                continue;
                            }
                            dishPartComponent.ParentDish = dish;
                            dish.DishParts.Add(dishPartComponent);
                        }
                        // With at least as many parts as ingredients, ingredient i goes to part i,
                        // and that part is moved onto the ingredient first.
                        if (divideDish.Count >= dish.Ingredients.Count)
                        {
                            for (var i = 0; i < dish.Ingredients.Count; i++)
                            {
                                var piece = dish.Ingredients[i];
                                dish.DishParts[i].transform.position = piece.position;
                                dish.DishParts[i].Pieces.Add(piece);
                                piece.SetParent(dish.DishParts[i].transform);

                            }
                        }
                        else
                        {
                            //cal angle of a DP
                            var angle = 360f / Mathf.Min(dish.DishParts.Count, divideDish.Count);
                            // With a single part, every ingredient joins part 0; SetParent with
                            // true keeps each piece's world position.
                            if(divideDish.Count == 1)
                            {
                                 for (var i = 0; i < dish.Ingredients.Count; i++)
                                {
                                    var piece = dish.Ingredients[i];
                                    dish.DishParts[0].Pieces.Add(piece);
                                    piece.SetParent(dish.DishParts[0].transform,true);
                                }   
                            }
                            else
                            {
                                for (var i = 0; i < dish.Ingredients.Count; i++)
                                {
                                    //add piece to dish part
                                    var piece = dish.Ingredients[i];
                                    // The piece offset is flattened onto the Center's horizontal
                                    // plane. Its angle from Center.right is 0 to 180, and pieces
                                    // behind (negative forward dot) are mapped to 180 to 360,
                                    // giving one full turn.
                                    var pieceCenter = Vector3.ProjectOnPlane(piece.position - divideDish.Center.position, divideDish.Center.up);
                                    var dotResult = Vector3.Dot(pieceCenter, divideDish.Center.forward);
                                    var centerRight = divideDish.Center.right;
                                    var pieceAngle = Vector3.Angle(centerRight, pieceCenter);
                                    if (dotResult < 0f)
                                    {
                                        pieceAngle = 360.0f - pieceAngle;
                                    }
                                    // Each part owns an equal sector. With 4 parts the angle is
                                    // 90, so a piece at 200 degrees gets index 2. A piece whose
                                    // index is not below DishParts.Count is left unassigned.
                                    var index = (int)(pieceAngle / angle);
                                    if (index < dish.DishParts.Count) 
                                    {
                                        dish.DishParts[index].Pieces.Add(piece);
                                        piece.SetParent(dish.DishParts[index].transform, true);
                                    }
                                }
                            }
                            
                        }
                        //turn to readyForCook
                        for (var i = 0; i < dish.DishParts.Count; i++)
                    {
                        // IsReady is set on every part, including those destroyed a few lines
                        // below.
                        dish.DishParts[i].IsReady.Value = true;
                        // A part is kept only if it holds a non-null, active piece with a Collider
                        // somewhere in its children; otherwise its GameObject is destroyed.
                        if (dish.DishParts[i].Pieces.Any(t => t != null && t.gameObject.activeSelf && t.GetComponentInChildren<Collider>() != null))
                        {
                            dish.DishParts[i].OnDisableAsObservable()
                            .Subscribe(unused =>
                            {
                                // Destroyed Unity objects compare equal to null. Whenever a kept
                                // part is disabled, every destroyed part is removed from
                                // DishParts.
                                var destoyed = dish.DishParts.Where(dp => dp == null).ToArray();
                                dish.DishParts.RemoveAllFrom(destoyed);
                            })
                            .AddTo(Disposer)
                            .AddTo(dish.Disposer)
                            .AddTo(dish.DishParts[i].Disposer);

                            //Handle color separate
                            var comps = dish.DishParts[i].GetComponentsInChildren<ColorComponent>();
                            var sauceMush = dish.DishParts[i].GetComponentsInChildren<SauceMushComponent>();
                            var paticles = dish.DishParts[i].GetComponentsInChildren<ParticleSystem>();
                            var partcileColors = paticles.Select(c => c.main.startColor.color).ToArray();
                            var colors = comps.Select(c => c.BlenderColor.Value).ToList();
                            // All particle start colours collapse into one averaged entry. With
                            // two ColorComponents plus particles, the particles weigh one third of
                            // the final average.
                            if (partcileColors.Length > 0)
                            {
                                colors.Add(new Color(partcileColors.Average(c => c.r), partcileColors.Average(c => c.g), partcileColors.Average(c => c.b), partcileColors.Average(c => c.a)));
                            }

                            var sauceMushColors = sauceMush.Select(s => s.GetComponent<ColorComponent>().BaseColor.Value).ToArray();
                            if (sauceMushColors.Length > 0)
                            {
                                var asAColor = new Color(sauceMushColors.Average(c => c.r), sauceMushColors.Average(c => c.g), sauceMushColors.Average(c => c.b), sauceMushColors.Average(c => c.a));

                                // A non-clear sauce average replaces every other colour, so the
                                // sauce alone decides the part's colour.
                                if (asAColor != Color.clear)
                                {
                                    colors.Clear();
                                    colors.Add(asAColor);
                                }
                            }

                            //Only update the color if it has a color
                            if (colors.Count() > 0)
                            {
                                // The part's colour is left untouched when no colour source was
                                // found.
                                dish.DishParts[i].Color = new Color(colors.Average(c => c.r), colors.Average(c => c.g), colors.Average(c => c.b), colors.Average(c => c.a));
                            }
                        }
                        else
                        {
                            GameObject.Destroy(dish.DishParts[i].gameObject);
                        }
                    }

                    }
                    
                    //then calculate the liquid percentage
                    foreach(var dishPart in dish.DishParts)
                    {
                        // The first pair has equal values, so its ratio is 1 and leaves liquid and
                        // cream percentages unchanged on subscribe.
                        Pair<float> startPair = new Pair<float>(dishPart.PercentageRemaining.Value, dishPart.PercentageRemaining.Value);
                        var liquids = dishPart.GetComponentsInChildren<LiquidComponent>(true);
                        if (null != liquids && liquids.Count() > 0)
                        {
                            dishPart.PercentageRemaining
                            .DistinctUntilChanged()
                            .Pairwise()
                            .StartWith(startPair)
                            .Subscribe(pair =>
                            {
                                foreach (var liquid in liquids)
                                {
                                    // Each distinct change scales by the new value over the old
                                    // one. PercentageRemaining going from 0.8 to 0.4 halves every
                                    // liquid's Percent.
                                    liquid.Percent.Value *= pair.Current / pair.Previous;
                                }
                            })
                            .AddTo(Disposer)
                            .AddTo(dishPart.Disposer);
                        }

                        var creams = dishPart.GetComponentsInChildren<CreamComponent>(true);
                        if (null != creams && creams.Count() > 0)
                        {
                            dishPart.PercentageRemaining
                                .DistinctUntilChanged()
                                .Pairwise()
                                .StartWith(startPair)
                                .Subscribe(pair =>
                                {
                                    foreach (var cream in creams)
                                    {
                                        cream.Percent.Value *= pair.Current / pair.Previous;
                                    }
                                })
                                .AddTo(Disposer)
                                .AddTo(dishPart.Disposer);
                        }
                        

                    }
                }

                // Scheduled for every value that passes DistinctUntilChanged, false included.
                // Disposing the system, the divide-dish component or the toggle cancels it.
                Observable.TimerFrame(1)
                .Subscribe(_ => { toggle.IsOn = false; })
                .AddTo(Disposer)
                .AddTo(divideDish.Disposer)
                .AddTo(toggle.Disposer);
            })
            .AddTo(Disposer)
            .AddTo(divideDish.Disposer);
        })
        .AddTo(Disposer);
    }
}
