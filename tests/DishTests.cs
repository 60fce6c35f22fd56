/*
 * Drives the add-dish and clear-dish systems through a built plating scene and checks where the
 * dish and each ingredient end up. LoadPlating builds the scene and moves the recipe to
 * Step1/Stage1. It then creates the dish and reports both ingredients as trigger entries on the
 * absorber. Each test turns a StageToggle on and reads the results, some straight away and some
 * after the frames that let the systems react.
 */
using System.Collections.Generic;
using AlphaECS;
using UniRx;
using UnityEngine;
using Xunit;

public class DishTests
{
    AddDishComponent addDish;
    AbsorberComponent absorber;
    DishComponent dish;
    Transform tomato, bun, tray;

    /// <summary>The plating: a bowl whose absorber holds a tomato inside it and a bun beside it, the clear and reset toggles; then, once a recipe is under way, the dish on the tray.</summary>
    void LoadPlating()
    {
        WorktopTests.Load(() =>
        {
            var plating = new GameObject("Plating").transform;
            addDish = new GameObject("AddDish").AddComponent<AddDishComponent>();
            addDish.transform.SetParent(plating);
            addDish.gameObject.AddComponent<StageToggle>();
            addDish.Target.Value = new GameObject("Counter").transform;
            addDish.Container.Value = new GameObject("Bowl").transform;
            addDish.InputAnchor = new GameObject("Anchor").AddComponent<InputAnchorComponent>();
            addDish.InputAnchor.InputAnchor = addDish.InputAnchor.transform;
            addDish.Offset = Vector3.up;
            absorber = WorktopTests.Box<AbsorberComponent>("Absorber", new Vector3(0, 0, 5));
            absorber.transform.SetParent(plating);
            absorber.gameObject.AddComponent<StageToggle>().IsOn = true;
            var container = absorber.gameObject.AddComponent<ContainerComponent>();
            container.Origin = absorber.transform;
            // Euler(-90, 0, 0) turns the origin's local z axis to world up, and the shape curve
            // stays at 0.5 along its whole length. The tomato at (0, 0.5, 5) lies on that axis,
            // while the bun is 2 units to the side, which is why only the tomato ends up inside.
            container.Origin.rotation = Quaternion.Euler(-90, 0, 0);
            container.Shape = new AnimationCurve(new Keyframe(0, 0.5f), new Keyframe(1, 0.5f));

            new GameObject("Clear").AddComponent<ClearDishComponent>().gameObject.AddComponent<StageToggle>();
            new GameObject("Reset").AddComponent<ResetDishComponent>().gameObject.AddComponent<StageToggle>();
        }, typeof(ContainerSystem), typeof(AddDishSystem), typeof(ClearDishSystem), typeof(Project.ResetDishSystem));
        ProjectInstaller.Container.Resolve<StageNavigationEntities>().CurrentStepStage.Value = new StepStage(Step.Step1, Stage.Stage1);
        Host.Frames(3);
        tray = new GameObject("Tray").transform;
        dish = new GameObject("Dish").AddComponent<DishComponent>();
        dish.transform.SetParent(tray);
        tomato = WorktopTests.Box<Rigidbody>("Tomato", new Vector3(0, 0.5f, 5)).transform;
        bun = WorktopTests.Box<Rigidbody>("Bun", new Vector3(2, 0.5f, 5)).transform;
        dish.Ingredients = new List<Transform> { tomato, bun };
        // Both items enter the absorber's trigger, so the split into inside and outside comes from
        // their positions, not from which items were reported.
        foreach (var item in new[] { tomato, bun })
            Physics.SendTriggerEnter(absorber.GetComponent<Collider>(), item.GetComponent<Collider>());
    }

    [Fact]
    public void PlatingPutsTheIngredientsInsideTheBowlIntoTheDishAndLeavesTheOthers()
    {
        LoadPlating();
        var added = WorktopTests.Record<AddToDishEvent>();

        // The asserts run with no frame after the toggle, so the add is expected to happen as soon
        // as IsOn changes. Only the toggle switching itself back off needs the Host.Frame below.
        addDish.GetComponent<StageToggle>().IsOn = true;
        Assert.Same(addDish.Target.Value, dish.transform.parent);
        Assert.Equal(new[] { tomato }, dish.Ingredients);
        Assert.Same(addDish.Container.Value, tomato.parent);
        // The expected position is the anchor plus the Offset of Vector3.up set in LoadPlating.
        Assert.Equal(addDish.InputAnchor.InputAnchor.position + Vector3.up, tomato.position);
        Assert.Equal(new[] { tomato }, added[0].Ingredients);
        // The bun, 2 units off the container axis, is expected to stay listed as outside rather
        // than join the dish.
        Assert.Equal(new[] { bun.gameObject }, absorber.OutsideItems);
        Host.Frame();
        Assert.False(addDish.GetComponent<StageToggle>().IsOn);
    }

    [Fact]
    public void ClearingTheDishDestroysItAndWhatTheBowlHoldsAndResetsTheDish()
    {
        LoadPlating();
        addDish.GetComponent<StageToggle>().IsOn = true;
        Host.Frame();

        Object.FindObjectOfType<ClearDishComponent>().GetComponent<StageToggle>().IsOn = true;
        Host.Frames(4);
        // Unity's overloaded == reports destroyed objects as null, so this checks that the dish
        // and the bowl's tomato were destroyed while the bun outside the bowl survived.
        Assert.True(dish == null && tomato == null);
        Assert.True(bun != null);
        Assert.Equal(0, addDish.Container.Value.childCount);
        Assert.False(Object.FindObjectOfType<ClearDishComponent>().GetComponent<StageToggle>().IsOn);
    }
}
