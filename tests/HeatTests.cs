using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class HeatTests
{
    StoveComponent stove;
    CameraTarget stoveTarget, table;
    Animator knobAnimator;
    readonly List<float> clicked = new List<float>(), strengths = new List<float>();

    /// <summary>The kitchen with the camera rig, the stove (knob, light, fire) and the stove's system, the camera at the stove.</summary>
    void LoadStove(System.Action build = null)
    {
        GameHost.Start();
        CameraTests.Load("Assets/Scenes/Kitchen.unity", () =>
        {
            new GameObject("StoveSystem").AddComponent<StoveSystem>();
            stoveTarget = CameraTests.Target(CameraTargetTag.Stove, new Vector3(0, 2, -3), 0.1f);
            table = CameraTests.Target(CameraTargetTag.Table, Vector3.zero, 0.1f);
            var go = new GameObject("Stove");
            stove = go.AddComponent<StoveComponent>();
            stove.Button = new GameObject("Knob").transform;
            stove.Button.SetParent(go.transform);
            stove.Button.gameObject.AddComponent<BoxCollider>();
            stove.Light = new GameObject("Light").transform;
            stove.Light.gameObject.AddComponent<MeshRenderer>();
            stove.LightMaterials = new[] { new Material(Shader.Find("Lit")) { name = "On" }, new Material(Shader.Find("Lit")) { name = "Off" } };
            stove.TuningAngle = 30f;
            stove.maxHeat = 9f;
            stove.Fire = new GameObject("Fire").AddComponent<ParticleSystem>();
            stove.Fire.transform.SetParent(go.transform);
            stove.CookerAnchor = new GameObject("CookerAnchor").AddComponent<MovableTargetComponent>();
            go.AddComponent<InteractableComponent>().TouchAreas = new[] { stove.Button };
            knobAnimator = go.AddComponent<Animator>();
            if (build != null) build();
        });
        var events = ProjectInstaller.Container.Resolve<AlphaECS.IEventSystem>();
        events.OnEvent<StoveButtonClickedEvent>().Subscribe(e => clicked.Add(e.Heat));
        events.OnEvent<StoveHeatChangedEvent>().Subscribe(e => strengths.Add(e.Strength));
        CameraTests.Rig.CameraTarget.Value = stoveTarget;
        Host.Seconds(0.3f);
    }

    void TurnKnob()
    {
        PointerInput.Click(stove.Button.gameObject);
        Host.Seconds(0.2f);
    }

    [Fact]
    public void EachTurnOfTheKnobRaisesTheHeatByAThirdThenTurnsItOff()
    {
        LoadStove();

        TurnKnob();
        Assert.Equal(3f, stove.stoveHeat.Value);
        Assert.Equal(30f, stove.Button.localEulerAngles.y, 3);
        Assert.Equal("On", stove.Light.GetComponent<MeshRenderer>().sharedMaterial.name);
        Assert.Equal(1, knobAnimator.GetInteger(AnimatorParameters.BBQState));

        TurnKnob();
        TurnKnob();
        TurnKnob();
        Assert.Equal(0f, stove.stoveHeat.Value);
        Assert.Equal("Off", stove.Light.GetComponent<MeshRenderer>().sharedMaterial.name);
        Assert.Equal(new[] { 3f, 6f, 9f, 0f }, clicked);
        Assert.Equal(new[] { 0.5f, 1.5f, 2.5f, 0f }, strengths);
    }

    void Swipe(float degrees)
    {
        var o = (Vector2)CameraTests.Rig.GetComponent<Camera>().WorldToScreenPoint(stove.Button.position);
        var from = o + new Vector2(50, 0);
        PointerInput.Down(stove.Button.gameObject, from);
        PointerInput.Up(null, o + (Vector2)(Quaternion.Euler(0, 0, degrees) * new Vector3(50, 0, 0)));
        Host.Seconds(0.2f);
    }

    [Fact]
    public void OnlyACounterClockwiseSwipeBeyondTheTuningAngleTurnsTheKnob()
    {
        LoadStove();

        Swipe(-90f);
        Swipe(20f);
        Assert.Equal(0f, stove.stoveHeat.Value);
        Swipe(60f);
        Assert.Equal(3f, stove.stoveHeat.Value);
    }

    [Fact]
    public void AwayFromTheStoveTheKnobIsIgnoredAndTheHeatGoesOff()
    {
        LoadStove();
        TurnKnob();

        CameraTests.Rig.CameraTarget.Value = table;
        Host.Seconds(0.3f);
        Assert.Equal(0f, stove.stoveHeat.Value);
        TurnKnob();
        Assert.Equal(0f, stove.stoveHeat.Value);
    }
}
