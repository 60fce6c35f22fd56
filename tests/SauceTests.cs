/*
 * Exercises deformable sauce on a pizza base. LoadSauce builds a layer with a 3x3 vertex grid, a
 * ketchup bottle whose FluidSauceComponent spawns particle drops, and the sauce system, then marks
 * the pizza recipe entity as started. PourADrop starts the pour and reports the one playing drop
 * as colliding with the layer. The tests check how the grid rises, colours and reports coverage,
 * and how Origin and Previous wipe and restore it. They also check how stage navigation moves the
 * sauce onto tagged targets with clipping shader properties, and how selected sauce blobs dent the
 * surface and move their joints. Progress is shared with the salad tests; it publishes a
 * navigation event and runs one frame.
 */
using System.Linq;
using UniRx;
using UnityEngine;
using Xunit;

public class SauceTests
{
    /// <summary>
    /// These fields are filled inside LoadSauce's build step and read by each test, so every test
    /// must call LoadSauce before touching them.
    /// </summary>
    DeformableSauceComponent sauce;
    PourComponent bottle;
    GameObject pourItem, recipe;
    DeformableSauceSystem sauceSystem;

    /// <summary>A 3x3 grid of upward vertices 0.05 apart.</summary>
    static Mesh Grid()
    {
        var vertices = new Vector3[9];
        // Index i maps to x from i % 3 and z from i / 3, centred on zero. For example, i = 0 gives
        // (-0.05,0,-0.05), i = 4 gives the centre (0,0,0), and i = 8 gives (0.05,0,0.05). The
        // tests rely on vertex 4 being the centre and vertex 8 the +x,+z corner.
        for (int i = 0; i < 9; i++) vertices[i] = new Vector3((i % 3 - 1) * 0.05f, 0, (i / 3 - 1) * 0.05f);
        return new Mesh { vertices = vertices, normals = Enumerable.Repeat(Vector3.up, 9).ToArray() };
    }

    /// <summary>A pizza base whose sauce layer deforms, a ketchup bottle that pours on it, and the sauce system; the recipe started.</summary>
    void LoadSauce(System.Action build = null)
    {
        GameHost.Start();
        CameraTests.Load("Assets/Scenes/Kitchen.unity", () =>
        {
            new GameObject("QualitySettingsSystem").AddComponent<QualitySettingsSystem>();
            sauceSystem = new GameObject("DeformableSauceSystem").AddComponent<DeformableSauceSystem>();
            var layer = new GameObject("SauceLayer");
            layer.layer = 17;
            layer.AddComponent<MeshFilter>().mesh = Grid();
            layer.AddComponent<MeshRenderer>();
            // The collider spans 0.2 by 0.2, which covers the grid's 0.1 extent on each axis with
            // margin, so drop collisions and blob overlaps land on the layer.
            layer.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.01f, 0.2f);
            sauce = layer.AddComponent<DeformableSauceComponent>();
            sauce.BumpRange = 0.1f;
            // BumpHeight 0.02 is the peak the centre vertex is expected to reach. The coverage
            // checks divide the summed heights by 0.02 * 9, which equals 1 only when all nine
            // vertices are at full height.
            sauce.BumpHeight = 0.02f;
            sauce.SpreadSpeed = 0.5f;
            sauce.Duration = 1f;

            var prefabs = new GameObject("Prefabs");
            // The prefab holder is inactive so the drop template never plays itself. PourADrop
            // finds the spawned drop among the sauce system's children, so drops are expected to
            // be created there.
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
            // The pour point sits at (0,1,0), straight above the grid centre, which is why the
            // first drop's peak is expected at vertex 4.
            pourItem.transform.position = new Vector3(0, 1, 0);
            recipe = new GameObject("Pizza");
            recipe.AddComponent<RecipeTagComponent>().RecipeName = RecipeType.Pizza;
            if (build != null) build();
        });
        // Set after Load, because the pizza's EntityBehaviour has an entity only once the scene
        // has been built; this marks the pizza recipe as started and faded in.
        CameraTests.Streams.RecipeStartedAndFaded.Value = recipe.GetComponent<AlphaECS.Unity.EntityBehaviour>().Entity;
    }

    /// <summary>Starts the pour and lands its first drop.</summary>
    void PourADrop()
    {
        // Target must be set before State goes to Start. One frame lets the bottle emit, and
        // Single then requires exactly one playing drop, which is sent as colliding with the sauce
        // layer.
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
        // Right after the hit the sauce must be Transitioning; after 0.5 s it is expected back to
        // Idle with the bump in place.
        Assert.Equal(SauceState.Transitioning, sauce.State.Value);
        Host.Seconds(0.5f);

        var mesh = sauce.GetComponent<MeshFilter>().mesh;
        Assert.Equal(0.02f, mesh.vertices[4].y, 4);
        // Corner vertex 0 lies about 0.0707 from the centre horizontally, inside BumpRange 0.1, so
        // it is expected partly raised: strictly between 0.001 and 0.019, below the 0.02 peak.
        Assert.InRange(mesh.vertices[0].y, 0.001f, 0.019f);
        Assert.Equal(Color.red, mesh.colors[4]);
        Assert.Equal(SauceState.Idle, sauce.State.Value);
        // CurrentPercentage must equal the mean height over the full height: for example, all nine
        // vertices at 0.02 give 0.18 / 0.18 = 1.
        Assert.Equal(mesh.vertices.Sum(v => v.y) / (0.02f * 9), sauce.CurrentPercentage.Value, 4);
    }

    [Fact]
    public void PassingTheCompletePercentageFillsTheWholeSurface()
    {
        // CompletePercentage is set in the build step so it is in place before the systems start;
        // 0.5 s after one drop the state must already be Completed.
        LoadSauce(() => sauce.CompletePercentage = 0.5f);
        PourADrop();
        Host.Seconds(0.5f);
        Assert.Equal(SauceState.Completed, sauce.State.Value);
        // A further 1.1 s, past the 1 s Duration, is expected to bring every vertex to 0.02 and
        // coverage to exactly 1.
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

        // Setting Origin is checked without advancing a frame, so the reset to zero coverage and a
        // flat mesh is expected straight away.
        sauce.State.Value = SauceState.Origin;
        Assert.Equal(0f, sauce.CurrentPercentage.Value);
        Assert.All(sauce.GetComponent<MeshFilter>().mesh.vertices, v => Assert.Equal(0f, v.y));

        // Previous must restore the bump and colour from before the undo, again without a frame
        // passing.
        sauce.State.Value = SauceState.Previous;
        Assert.Equal(0.02f, sauce.GetComponent<MeshFilter>().mesh.vertices[4].y, 4);
        Assert.Equal(Color.red, sauce.GetComponent<MeshFilter>().mesh.colors[4]);
    }

    /// <summary>
    /// Tags a target for a recipe at one step and stage. Step and stage are each turned into a
    /// one-bit flag by shifting 1 by the enum's integer value; for instance, an integer value of 3
    /// would give the flag 8.
    /// </summary>
    static StageTagComponent Tag(GameObject go, Step step, Stage stage, RecipeType recipe)
    {
        go.AddComponent<RecipeTagComponent>().RecipeName = recipe;
        var tag = go.AddComponent<StageTagComponent>();
        tag.State = new StepStage((Step)(1 << (int)step), (Stage)(1 << (int)stage));
        return tag;
    }

    /// <summary>
    /// Publishes a navigation event for the given step, stage, recipe and camera state, aimed at
    /// the Recipe camera tag. It then runs one frame so subscribers react before the caller
    /// asserts.
    /// </summary>
    internal static void Progress(Step step, Stage stage, RecipeType recipe, CameraState state = CameraState.Idle)
    {
        ProjectInstaller.Container.Resolve<AlphaECS.IEventSystem>().Publish(new StageNavigationEvent(new StepStage(step, stage), recipe, state, null, CameraTargetTag.Recipe));
        Host.Frame();
    }

    [Fact]
    public void AtItsStepTheSauceMovesOntoItsTargetClippedToIt()
    {
        DeformableSauceTarget target = null;
        LoadSauce(() =>
        {
            new GameObject("DeformableSauceTransitionSystem").AddComponent<DeformableSauceTransitionSystem>();
            var plate = new GameObject("Plate").transform;
            plate.position = new Vector3(2, 0, 0);
            target = new GameObject("SauceTarget").AddComponent<DeformableSauceTarget>();
            target.Target = plate;
            target.State = SauceState.Previous;
            target.LocalPosition = new Vector3(0, 0.1f, 0);
            target.LocalScale = Vector3.one * 0.5f;
            target.Clip = true;
            Tag(target.gameObject, Step.Step3, Stage.Stage1, RecipeType.Pizza);
        });

        // Three navigations that must not move the sauce: the matching step while the camera is
        // still Transitioning, the matching step for the Salad recipe, and the Pizza recipe at
        // Step2.
        Progress(Step.Step3, Stage.Stage1, RecipeType.Pizza, CameraState.Transitioning);
        Progress(Step.Step3, Stage.Stage1, RecipeType.Salad);
        Progress(Step.Step2, Stage.Stage1, RecipeType.Pizza);
        Assert.Null(sauce.transform.parent);

        // The matching navigation parents the sauce to the plate at (2,0,0). With local position
        // (0,0.1,0) under an unrotated, unscaled plate, its world position becomes (2,0.1,0), its
        // scale 0.5, and its state the target's Previous.
        Progress(Step.Step3, Stage.Stage1, RecipeType.Pizza);
        Assert.Same(target.Target, sauce.transform.parent);
        Assert.Equal(new Vector3(2, 0.1f, 0), sauce.transform.position);
        Assert.Equal(Vector3.one * 0.5f, sauce.transform.localScale);
        Assert.Equal(SauceState.Previous, sauce.State.Value);
        var block = new MaterialPropertyBlock();
        sauce.GetComponent<MeshRenderer>().GetPropertyBlock(block);
        // Clipping must be switched on in the renderer's property block: _Clip2 is 1, and
        // _Position2 is the world position plus target.Offset plus 0.1 upward.
        Assert.Equal(1f, block.GetFloat("_Clip2"));
        Assert.Equal((Vector4)(new Vector3(2, 0.1f, 0) + target.Offset + 0.1f * Vector3.up), block.GetVector("_Position2"));
    }

    [Fact]
    public void SelectingTheSaucePieceOfAReadyDishPartDentsTheSauceUnderIt()
    {
        DishPartComponent part = null;
        SauceMushComponent mush = null;
        LoadSauce(() =>
        {
            new GameObject("DragSauceSystem").AddComponent<DragSauceSystem>();
            // Coverage is set to full before the drag system starts, so the surface is treated as
            // already covered when the blob is selected.
            sauce.CurrentPercentage.Value = 1;
            part = new GameObject("Slice").AddComponent<DishPartComponent>();
            part.gameObject.AddComponent<InteractableComponent>();
            mush = new GameObject("SauceMush").AddComponent<SauceMushComponent>();
            mush.transform.SetParent(part.transform);
            mush.transform.position = new Vector3(0.05f, 0, 0.05f);
            mush.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.06f, 0.1f, 0.06f);
            mush.gameObject.AddComponent<Animator>();
        });
        var interactable = part.GetComponent<InteractableComponent>();
        var mesh = sauce.GetComponent<MeshFilter>().mesh;

        // Selecting the part before it is ready must not select the mush; only after deselecting
        // and setting IsReady does the next selection pass through.
        interactable.IsSelected.Value = true;
        Assert.False(mush.IsSelected.Value);
        interactable.IsSelected.Value = false;
        part.IsReady.Value = true;
        interactable.IsSelected.Value = true;

        Assert.True(mush.GetComponent<Animator>().GetBool(AnimatorParameters.IsSelected));
        // The mush at (0.05,0,0.05) with a 0.06-wide box covers x and z from 0.02 to 0.08. That
        // takes in vertex 8 at (0.05,0.05), expected dented to -0.05, but not centre vertex 4 at
        // (0,0), which must stay at 0.
        Assert.Equal(-0.05f, mesh.vertices[8].y, 4);
        Assert.Equal(0f, mesh.vertices[4].y);
        interactable.IsSelected.Value = false;
        Assert.Equal(0f, mesh.vertices[8].y);
    }

    [Fact]
    public void ASelectedSauceBlobStretchesAndMovesOntoItsTargetAtItsStep()
    {
        SauceMushComponent mush = null;
        SauceMushTarget target = null;
        Transform board = null;
        LoadSauce(() =>
        {
            new GameObject("SauceMushFollowSystem").AddComponent<SauceMushFollowSystem>();
            new GameObject("SauceMushTransitionSystem").AddComponent<SauceMushTransitionSystem>();
            board = new GameObject("Board").transform;
            var slot = new GameObject("Slot").transform;
            slot.SetParent(board);
            mush = new GameObject("SauceMush").AddComponent<SauceMushComponent>();
            // The blob and its target share Identity 2, which pairs them when Step4 Stage2 of the
            // Sandwich recipe is reached.
            mush.Identity = 2;
            mush.transform.SetParent(slot);
            mush.gameObject.AddComponent<Animator>();
            mush.TopJoint = new GameObject("Top").transform;
            mush.TopJoint.SetParent(mush.transform);
            mush.BottomJoint = new GameObject("Bottom").transform;
            mush.BottomJoint.SetParent(mush.transform);
            mush.BottomJoint.localPosition = new Vector3(0, -0.1f, 0);
            target = new GameObject("MushTarget").AddComponent<SauceMushTarget>();
            target.Identity = 2;
            target.Target = new GameObject("Burger").transform;
            target.LocalPosition = Vector3.up;
            target.LocalScale = Vector3.one;
            Tag(target.gameObject, Step.Step4, Stage.Stage2, RecipeType.Sandwich);
        });

        // While selected, the bottom joint is expected to move under the board, the slot's parent;
        // on deselect it must return under the blob.
        mush.IsSelected.Value = true;
        Assert.Same(board, mush.BottomJoint.parent);
        mush.IsSelected.Value = false;
        Assert.Same(mush.transform, mush.BottomJoint.parent);

        // Reaching the tagged step moves the blob under the Burger transform at the target's local
        // position (0,1,0).
        Progress(Step.Step4, Stage.Stage2, RecipeType.Sandwich);
        Assert.Same(target.Target, mush.transform.parent);
        Assert.Equal(Vector3.up, mush.transform.localPosition);
    }

    [Fact]
    public void FurtherHitsOfADropDoNotStopItOnceItPoursAgain()
    {
        LoadSauce(() => bottle.Interval = 0.25f);
        PourADrop();
        var drop = sauceSystem.GetComponentsInChildren<ParticleSystem>().Single();
        // The second hit at 0.4 s arrives while the drop is still out of the pool from its first
        // hit.
        Host.Seconds(0.4f);
        ParticleSystem.SendCollision(drop, sauce.gameObject);

        // Back in the pool 1 s after its first hit, the drop pours again at the next tick.
        Host.Seconds(0.9f);
        // Twenty frames in a row must all see the drop playing, so the earlier extra collision
        // must not stop it once it has been poured again.
        for (var i = 0; i < 20; i++)
        {
            Host.Frame();
            Assert.True(drop.isPlaying);
        }
    }

    [Fact]
    public void SauceBroughtBackByPreviousIsNotRaisedAgainByTheNextDrop()
    {
        LoadSauce();
        PourADrop();
        // Stopping the pour and waiting 1.1 s lets the first spread finish; the Origin then
        // Previous pair brings the bump back from the undo history.
        bottle.State.Value = PourState.None;
        Host.Seconds(1.1f);
        sauce.State.Value = SauceState.Origin;
        sauce.State.Value = SauceState.Previous;

        // Moving the pour point 0.01 along x still lands the second drop next to the centre.
        // Vertex 4 must stay at 0.02 rather than gaining more height, and coverage must still
        // match the mesh.
        pourItem.transform.position = new Vector3(0.01f, 1, 0);
        PourADrop();
        Host.Seconds(0.5f);
        var mesh = sauce.GetComponent<MeshFilter>().mesh;
        Assert.Equal(0.02f, mesh.vertices[4].y, 4);
        Assert.Equal(mesh.vertices.Sum(v => v.y) / (0.02f * 9), sauce.CurrentPercentage.Value, 4);
    }

    [Fact]
    public void ASauceMovedOnFromAClippingTargetIsNoLongerClipped()
    {
        LoadSauce(() =>
        {
            new GameObject("DeformableSauceTransitionSystem").AddComponent<DeformableSauceTransitionSystem>();
            foreach (var step in new[] { Step.Step3, Step.Step4 })
            {
                var target = new GameObject("SauceTarget").AddComponent<DeformableSauceTarget>();
                target.Target = new GameObject("Plate").transform;
                // Each plate's x comes from the step's integer value, which puts the two plates
                // apart; only the Step3 target clips.
                target.Target.position = new Vector3((int)step, 0, 0);
                target.Clip = step == Step.Step3;
                Tag(target.gameObject, step, Stage.Stage1, RecipeType.Pizza);
            }
        });

        // Step3 is reached twice and then Step4, followed by an extra frame, after which _Clip2
        // must read 0 because the Step4 target does not clip.
        Progress(Step.Step3, Stage.Stage1, RecipeType.Pizza);
        Progress(Step.Step3, Stage.Stage1, RecipeType.Pizza);
        Progress(Step.Step4, Stage.Stage1, RecipeType.Pizza);
        Host.Frame();
        var block = new MaterialPropertyBlock();
        sauce.GetComponent<MeshRenderer>().GetPropertyBlock(block);
        Assert.Equal(0f, block.GetFloat("_Clip2"));
    }

    /// <summary>
    /// Makes an unparented blob at a world position with a 0.06 x 0.1 x 0.06 box, the same
    /// footprint as the blob in the dent test, plus an Animator.
    /// </summary>
    static SauceMushComponent Mush(Vector3 position)
    {
        var mush = new GameObject("SauceMush").AddComponent<SauceMushComponent>();
        mush.transform.position = position;
        mush.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.06f, 0.1f, 0.06f);
        mush.gameObject.AddComponent<Animator>();
        return mush;
    }

    [Fact]
    public void APieceAddedWhileAnotherIsSelectedLeavesTheSauceToComeBackWhole()
    {
        SauceMushComponent mush = null;
        LoadSauce(() =>
        {
            new GameObject("DragSauceSystem").AddComponent<DragSauceSystem>();
            sauce.CurrentPercentage.Value = 1;
            mush = Mush(new Vector3(0.05f, 0, 0.05f));
        });
        var mesh = sauce.GetComponent<MeshFilter>().mesh;
        mush.IsSelected.Value = true;
        Assert.Equal(-0.05f, mesh.vertices[8].y, 4);

        // A second blob over vertex 0 is added while the first is still selected; two frames let
        // the drag system pick it up before the first is released.
        Mush(new Vector3(-0.05f, 0, -0.05f));
        Host.Frames(2);
        mush.IsSelected.Value = false;
        // Releasing the first blob must leave every vertex at 0, vertex 0 included, so the surface
        // comes back whole.
        Assert.All(mesh.vertices, v => Assert.Equal(0f, v.y));
    }

    [Fact]
    public void ADeselectedBlobPutsItsBottomJointBackAndLeavesItsTopOne()
    {
        SauceMushComponent mush = null;
        LoadSauce(() =>
        {
            new GameObject("SauceMushFollowSystem").AddComponent<SauceMushFollowSystem>();
            var slot = new GameObject("Slot").transform;
            slot.SetParent(new GameObject("Board").transform);
            mush = Mush(Vector3.zero);
            mush.transform.SetParent(slot);
            mush.TopJoint = new GameObject("Top").transform;
            mush.TopJoint.SetParent(mush.transform);
            mush.BottomJoint = new GameObject("Bottom").transform;
            mush.BottomJoint.SetParent(mush.transform);
            mush.BottomJoint.localPosition = new Vector3(0, -0.1f, 0);
        });

        mush.IsSelected.Value = true;
        // The blob is moved while selected; after deselecting, the bottom joint must be back at
        // its local (0,-0.1,0) and the top joint must still be at zero.
        mush.transform.position = new Vector3(0, 0.5f, 0);
        mush.IsSelected.Value = false;
        Assert.Equal(new Vector3(0, -0.1f, 0), mush.BottomJoint.localPosition);
        Assert.Equal(Vector3.zero, mush.TopJoint.localPosition);
    }
}
