using System.Linq;
using UniRx;
using UnityEngine;
using Xunit;

public class SauceTests
{
    DeformableSauceComponent sauce;
    PourComponent bottle;
    GameObject pourItem, recipe;
    DeformableSauceSystem sauceSystem;

    /// <summary>A 3x3 grid of upward vertices 0.05 apart.</summary>
    static Mesh Grid()
    {
        var vertices = new Vector3[9];
        for (int i = 0; i < 9; i++) vertices[i] = new Vector3((i % 3 - 1) * 0.05f, 0, (i / 3 - 1) * 0.05f);
        return new Mesh { vertices = vertices, normals = Enumerable.Repeat(Vector3.up, 9).ToArray() };
    }

    /// <summary>A pizza base whose sauce layer deforms, a ketchup bottle that pours on it, and the sauce system; the recipe started.</summary>
    void LoadSauce(System.Action build = null)
    {
        GameHost.Start();
        LayerMask.SetLayerName(9, "DeformableSauce");
        CameraTests.Load("Assets/Scenes/Kitchen.unity", () =>
        {
            new GameObject("QualitySettingsSystem").AddComponent<QualitySettingsSystem>();
            sauceSystem = new GameObject("DeformableSauceSystem").AddComponent<DeformableSauceSystem>();
            var layer = new GameObject("SauceLayer");
            layer.layer = 9;
            layer.AddComponent<MeshFilter>().mesh = Grid();
            layer.AddComponent<MeshRenderer>();
            layer.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.01f, 0.2f);
            sauce = layer.AddComponent<DeformableSauceComponent>();
            sauce.BumpRange = 0.1f;
            sauce.BumpHeight = 0.02f;
            sauce.SpreadSpeed = 0.5f;
            sauce.Duration = 1f;

            var prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);
            var drop = new GameObject("SauceDrop").AddComponent<ParticleSystem>();
            drop.transform.SetParent(prefabs.transform);
            var collision = drop.collision;
            collision.enabled = true;
            var go = new GameObject("Ketchup");
            var fluid = go.AddComponent<FluidSauceComponent>();
            fluid.SauceParticlePrefab = drop.gameObject;
            fluid.WarmUpCount = 2;
            fluid.SauceColor = Color.red;
            bottle = go.AddComponent<PourComponent>();
            pourItem = new GameObject("KetchupBottle");
            pourItem.AddComponent<PourItemComponent>().PourPoint = pourItem.transform;
            pourItem.transform.position = new Vector3(0, 1, 0);
            recipe = new GameObject("Pizza");
            recipe.AddComponent<RecipeTagComponent>().RecipeName = RecipeType.Pizza;
            if (build != null) build();
        });
        CameraTests.Streams.RecipeStartedAndFaded.Value = recipe.GetComponent<AlphaECS.Unity.EntityBehaviour>().Entity;
    }

    /// <summary>Starts the pour and lands its first drop.</summary>
    void PourADrop()
    {
        bottle.Target.Value = pourItem;
        bottle.State.Value = PourState.Start;
        Host.Frame();
        var drop = sauceSystem.GetComponentsInChildren<ParticleSystem>().Single(p => p.isPlaying);
        ParticleSystem.SendCollision(drop, sauce.gameObject);
    }

    [Fact]
    public void ADropOfPouredSauceSpreadsIntoTheSurfaceAndCoversPartOfIt()
    {
        LoadSauce();
        PourADrop();
        Assert.Equal(SauceState.Transitioning, sauce.State.Value);
        Host.Seconds(0.5f);

        var mesh = sauce.GetComponent<MeshFilter>().mesh;
        Assert.Equal(0.02f, mesh.vertices[4].y, 4);
        Assert.InRange(mesh.vertices[0].y, 0.001f, 0.019f);
        Assert.Equal(Color.red, mesh.colors[4]);
        Assert.Equal(SauceState.Idle, sauce.State.Value);
        Assert.Equal(mesh.vertices.Sum(v => v.y) / (0.02f * 9), sauce.CurrentPercentage.Value, 4);
    }

    [Fact]
    public void PassingTheCompletePercentageFillsTheWholeSurface()
    {
        LoadSauce(() => sauce.CompletePercentage = 0.5f);
        PourADrop();
        Host.Seconds(0.5f);
        Assert.Equal(SauceState.Completed, sauce.State.Value);
        Host.Seconds(1.1f);

        Assert.Equal(1f, sauce.CurrentPercentage.Value);
        Assert.All(sauce.GetComponent<MeshFilter>().mesh.vertices, v => Assert.Equal(0.02f, v.y, 4));
    }

    [Fact]
    public void UndoGoesBackToTheOriginAndPreviousBringsTheSauceBack()
    {
        LoadSauce();
        PourADrop();
        Host.Seconds(0.5f);

        sauce.State.Value = SauceState.Origin;
        Assert.Equal(0f, sauce.CurrentPercentage.Value);
        Assert.All(sauce.GetComponent<MeshFilter>().mesh.vertices, v => Assert.Equal(0f, v.y));

        sauce.State.Value = SauceState.Previous;
        Assert.Equal(0.02f, sauce.GetComponent<MeshFilter>().mesh.vertices[4].y, 4);
        Assert.Equal(Color.red, sauce.GetComponent<MeshFilter>().mesh.colors[4]);
    }
}
