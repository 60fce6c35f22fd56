/*
 * Turns customers' meals into score and player level. Each food-eaten event scores one part's
 * whole dish for that customer and records its seasoning. Each finished dish scores all of that
 * customer's eaten parts together, fires heart particles and a sound, and adds XP to the shared
 * score. Score changes are saved to PlayerPrefs and mapped onto the MaxScores thresholds to set
 * PlayerLevel. Level changes update every Michelin star entity and publish an award when the level
 * is not yet in AwardsSeen.
 */
using System;
using AlphaECS;
using UnityEngine;
using AlphaECS.Unity;
using System.Linq;
using System.Collections.Generic;
using UniRx;
using UnityEngine.UI;
using DG.Tweening;
using Zenject;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

public class ScoringSystem : SystemBehaviour
{
	[Inject]
	StreamSystem StreamSystem;
	[Inject]
	GameDataSystem GameData { get; set; }
	[Inject]
	SeatedCustomers seatedCustomers { get; set; }

	/// <summary>
	/// Score thresholds per level, used by index: reaching MaxScores[i] means level i, and the last
	/// entry is the score ceiling.
	/// </summary>
	public int[] MaxScores = { 0, 1, 51, 151 };

	float LikeModifier = 2.0f;
	float DislikeModifier = -2.0f;
	float BurnedModifier = -2.0f;
	float WellSpicedModifier = 2.0f;

	IGroup michelinStars;
	IGroup seats;

	public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
	{
		base.Initialize(eventSystem, poolManager, groupFactory);

		michelinStars = CreateGroup(typeof(MichelinStarComponent));
		seats = CreateGroup(typeof(SeatComponent));

        // One-time remap after an app update: the score is reset to the threshold of the stored
        // level, so level 2 gives 51.
        if(GameData.IsNewAppVersion && !GameData.HasRemappedScores)
        {
            GameData.Score.Value = MaxScores[GameData.PlayerLevel.Value];
            GameData.HasRemappedScores = true;
        }
	}

	public override void OnEnable()
	{
		base.OnEnable();

		michelinStars.OnAdd().Subscribe(entity =>
		{
			var michelin = entity.GetComponent<MichelinStarComponent>();
			// Stars added later show the current level.
			michelin.Amount.Value = GameData.PlayerLevel.Value;
		}).AddTo(Disposer);

		GameData.PlayerLevel.DistinctUntilChanged().StartWith(GameData.PlayerLevel.Value).Subscribe(value =>
		{
			foreach (var entity in michelinStars.Entities)
			{
				var michelin = entity.GetComponent<MichelinStarComponent>();
				michelin.Amount.Value = value;
				// Every star entity gets an award event for an unseen level; the level is marked
				// seen only after the loop, and is marked even when no star entities exist.
				if (!GameData.AwardsSeen.Contains(value)) EventSystem.Publish(new MichelinStarAwardEvent(michelin.FXTrigger));
			}
			if (!GameData.AwardsSeen.Contains(value)) GameData.AwardsSeen.Add(value);
		}).AddTo(Disposer);

		GameData.Score.DistinctUntilChanged().StartWith(GameData.Score.Value).Subscribe(value =>
		{
			PlayerPrefs.SetInt(PlayerKeys.Score, value);

			if (GameData.PlayerLevel.Value >= MaxScores.Length)
			{
				return;
			}

			var level = GameData.PlayerLevel.Value;

			// The level becomes the highest index whose threshold the score meets: 60 passes 0, 1
			// and 51 but not 151, giving level 2.
			for (var i = 0; i < MaxScores.Length; i++)
			{
				if (value >= MaxScores[i])
				{
					level = i;
				}
			}
            
			GameData.PlayerLevel.Value = level;

		}).AddTo(Disposer);

		EventSystem.OnEvent<FoodEatenEvent>().Subscribe(e =>
		{
			var foodEntity = e.Food.GetComponent<EntityBehaviour>().Entity;
			var eater = e.Character.GetComponent<EaterComponent>();

			if (Debug.isDebugBuild) Debug.Log("FOOD EATEN");

			// Passing one part still scores its whole parent dish, since ComputeScore works from
			// the distinct dishes of the parts.
			var score = ComputeScore(e.Character, foodEntity);

			eater.CurrentAffectionLevel.Value = score;

			var dish = foodEntity.GetComponent<DishPartComponent>().ParentDish;

			eater.SpicyLevel = dish.SpicyLevel.Value;
			eater.PepperLevel = dish.PepperLevel.Value;
			eater.SourLevel = dish.SourLevel.Value;
			eater.SaltyLevel = dish.SaltyLevel.Value;

			if (Debug.isDebugBuild) Debug.Log("SPICY LEVEL: " + eater.SpicyLevel + "\nPEPPER LEVEL: " + eater.PepperLevel + "\nSOUR LEVEL: " + eater.SourLevel + "\nSALTY LEVEL: " + eater.SaltyLevel);

			eater.FoodEaten.Add(foodEntity);

		}).AddTo(Disposer);

		EventSystem.OnEvent<FinishedEatingDishEvent>().Subscribe(evt =>
		{
			if (Debug.isDebugBuild) Debug.Log("FINISHED DISH");

			var totalScore = 0;
			var characterEntity = evt.Dish.Customer;
			var eater = characterEntity.GetComponent<EaterComponent>();
			var character = characterEntity.GetComponent<CharacterComponent>();

			// Null entries and entities without a DishPartComponent are dropped before the lookup
			// below reads that component.
			eater.FoodEaten = eater.FoodEaten.Where(e => e != null && e.GetComponent<DishPartComponent>() != null).ToList();

			// Only parts whose dish belongs to this customer are scored, and they are scored
			// together in one call.
			var foodPartEntities = eater.FoodEaten.Where(e => e.GetComponent<DishPartComponent>().ParentDish.Customer == characterEntity).ToArray();
			totalScore = ComputeScore(characterEntity, foodPartEntities);

			eater.TotalAffectionLevel.Value += totalScore;

			// Finds the seat whose seated customer carries this eater.
			var seatEntity = seats.Entities.Where(se => se.GetComponent<SeatComponent>().CustomerTransform.Value != null && se.GetComponent<SeatComponent>().CustomerTransform.Value.GetComponent<EaterComponent>() == eater).FirstOrDefault();

			var seat = seatEntity.GetComponent<SeatComponent>();

			var emission = seat.HeartParticles.emission;
			// One burst per star, spaced half a second apart: three stars fire at 0, 0.5 and 1.0
			// seconds.
			emission.burstCount = GetStars(totalScore);
			var time = 0.0f;
			for (var i = 0; i < emission.burstCount; i++)
			{
				var burst = emission.GetBurst(i);
				burst.time = time;
				emission.SetBurst(i, burst);
				time += 0.5f;
			}

			seat.HeartParticles.Play();

			EventSystem.Publish(new AudioEvent
			{
				EventName = "starXP",
				Options = new AudioOptions
				{
					PlayType = PlayType.Play
				}
			});

			if (Debug.isDebugBuild) Debug.Log("TOTAL SCORE = " + totalScore);

			var xp = GetXP(totalScore);
			if (Debug.isDebugBuild) Debug.Log("XP = " + xp);

			// The sum is clamped to MaxScores[1] through the last entry, 1 to 151, so 148 + 8
			// gives 151.
			GameData.Score.Value = Mathf.Clamp(GameData.Score.Value + xp, MaxScores[1], MaxScores[MaxScores.Length - 1]);

			eater.FoodEaten.RemoveAllFrom(foodPartEntities);
		}).AddTo(Disposer);
	}

	int ComputeScore(IEntity characterEntity, params IEntity[] dishPartEntities)
	{
		// An empty or null set of parts scores as a dislike, returning -2.
		if (dishPartEntities == null || dishPartEntities.Length <= 0)
		{
			if (Debug.isDebugBuild) Debug.Log(characterEntity.GetComponent<CharacterComponent>().name + " NO FOOD EATEN, RETURNING " + DislikeModifier);
			return (int)DislikeModifier;
		}

		var score = 0.0f;
		var character = characterEntity.GetComponent<CharacterComponent>();
		var eater = characterEntity.GetComponent<EaterComponent>();
		var dishes = dishPartEntities.Select(e => e.GetComponent<DishPartComponent>().ParentDish).Distinct();
		var ingredients = dishes.SelectMany(dc => dc.Ingredients.Where(t => t != null));
		// Food types come from FoodTypeComponent and FoodTypeCollectionComponent on ingredient
		// children, inactive ones included, then are deduplicated so a type present twice counts
		// once.
		var foodTypes = ingredients.SelectMany(t => t.GetComponentsInChildren<FoodTypeComponent>(true)).Select(ftc => ftc.Type).ToList();
		foodTypes.AddRange(ingredients.SelectMany(t => t.GetComponentsInChildren<FoodTypeCollectionComponent>(true)).SelectMany(ftcc => ftcc.FoodTypes));
		foodTypes = foodTypes.GroupBy(ft => ft).Select(x => x.Key).ToList();
		// Only heatables on a GameObject that also has a FoodTypeComponent are kept, grouped by
		// that food type.
		var burnedHeatables = ingredients.SelectMany(t => t.GetComponentsInChildren<HeatableComponent>(true)).Where(h => h.gameObject.GetComponent<FoodTypeComponent>() != null).GroupBy(h => h.gameObject.GetComponent<FoodTypeComponent>().Type);

		// Each liked or disliked type visited that appears adds +2 or -2, while the burned and
		// well-spiced adjustments below apply at most once each because of their breaks. Two
		// likes, one dislike, burned and well spiced give 2 + 2 - 2 - 2 + 2 = 2.
		character.FoodLikes.ForEachRun(foodType =>
		{
			if (foodTypes.Any(ft => ft == foodType))
			{
				if (Debug.isDebugBuild) Debug.Log(character.name + " LIKED " + foodType + ". SCORE = " + score + " + " + LikeModifier + " = " + (score + LikeModifier));
				score += LikeModifier;
			}
		});

		character.FoodDislikes.ForEachRun(foodType =>
		{
			if (foodTypes.Any(ft => ft == foodType))
			{
				if (Debug.isDebugBuild) Debug.Log(character.name + " DISLIKED " + foodType + ". SCORE = " + score + " + " + DislikeModifier + " = " + (score + DislikeModifier));
				score += DislikeModifier;
			}
		});

		foreach (var group in burnedHeatables)
		{
			if (group.Any(h => h.BurntPercent.Value >= 0.5f))
			{
				if (Debug.isDebugBuild) Debug.Log(character.name + " ATE BURNED FOOD. SCORE = " + score + " + " + BurnedModifier + " = " + (score + BurnedModifier));
				score += BurnedModifier;
				break;
			}
		}

		foreach (var dish in dishes)
		{
			// A dish counts as well spiced when at least one seasoning is above 0 and all four are
			// below 8.
			if (dish.SpicyLevel.Value > 0 || dish.PepperLevel.Value > 0 || dish.SourLevel.Value > 0 || dish.SaltyLevel.Value > 0)
			{
				if (dish.SpicyLevel.Value < 8 && dish.PepperLevel.Value < 8 && dish.SourLevel.Value < 8 && dish.SaltyLevel.Value < 8)
				{
					if (Debug.isDebugBuild) Debug.Log(character.name + " ATE WELL SPICED FOOD. SCORE = " + score + " + " + WellSpicedModifier + " = " + (score + WellSpicedModifier));
					score += WellSpicedModifier;
					break;
				}
			}
		}

		return (int)score;
	}

	int GetXP(float score)
	{
		if (Debug.isDebugBuild) Debug.Log("UNADJUSTED SCORE " + score);

		// Every outcome earns XP: below -1 gives 4, -1 to 1 gives 6, above 1 gives 8.
		if (score < -1.0f)
		{
			score = 4.0f;
		}
		else if (score >= -1.0f && score <= 1.0f)
		{
			score = 6.0f;
		}
		else if (score > 1.0f)
		{
			score = 8.0f;
		}

		if (Debug.isDebugBuild) Debug.Log("ADJUSTED SCORE " + (int)score);
		return (int)score;
	}

	int GetStars(float score)
	{
		if (Debug.isDebugBuild) Debug.Log("UNADJUSTED SCORE " + score);

		// Stars use the same bands as GetXP, giving 1, 2 or 3, so a total of 2 gives 3 stars.
		if (score < -1.0f)
		{
			score = 1.0f;
		}
		else if (score >= -1.0f && score <= 1.0f)
		{
			score = 2.0f;
		}
		else if (score > 1.0f)
		{
			score = 3.0f;
		}

		if (Debug.isDebugBuild) Debug.Log("STARS " + (int)score);
		return (int)score;
	}
}
