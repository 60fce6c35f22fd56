/*
 * Drives the audio systems through the shared event system and checks what reaches the audio
 * engine's event manager, flattened to "name action" strings. LoadAudio registers the known event
 * names. It builds the systems and any extra objects from the build delegate inside the scene-load
 * callback, then resolves the event system. Tests wait 0.6 s first when the opening fade must be
 * over. The tests cover station sounds, one post per name per frame, filtering during the fade,
 * delays, the listener following the main camera, and customer ambience.
 */
using System.Collections.Generic;
using System.Linq;
using AlphaECS;
using AlphaECS.Unity;
using Fabric;
using UnityEngine;
using Xunit;

public class AudioTests
{
    IEventSystem events;

    List<string> Posted { get { return EventManager.Instance.Posted.Select(p => p.Key + " " + p.Value).ToList(); } }

    /// <summary>Starts the audio systems; the game's opening fade-in lasts the first half second.</summary>
    void LoadAudio(System.Action build = null)
    {
        GameHost.Start();
        // Only registered names are expected to post; the "unknown" name in the per-frame test
        // yields nothing.
        EventManager.Instance.EventNames.AddRange(new[] { "coins", "trashcan/drop", "door/close", "a", "b" });
        GameHost.Load("Assets/Audio.unity", () =>
        {
            new GameObject("Systems", typeof(SceneLoadingSystem), typeof(AudioSystem), typeof(CoinAudioSystem),
                typeof(TrashCanAudioSystem), typeof(PlayAudioWhenDisableSystem), typeof(AudioListenerSystem));
            // The optional objects are created during the same scene load, before the event system
            // is resolved.
            if (build != null) build();
        });
        events = ProjectInstaller.Container.Resolve<IEventSystem>();
    }

    void Play(string name, PlayType type = PlayType.Play, bool duringFade = false, float delay = 0f)
    {
        events.Publish(new AudioEvent { EventName = name, Options = new AudioOptions { PlayType = type, PlayDuringFade = duringFade, Delay = delay } });
    }

    [Fact]
    public void GameSoundsReachTheAudioEngine()
    {
        PlayAudioWhenDisableComponent door = null;
        LoadAudio(() =>
        {
            door = new GameObject("Door").AddComponent<PlayAudioWhenDisableComponent>();
            door.AudioPrefix = "door/";
            door.AudioSuffix = "close";
            door.Options = new AudioOptions { PlayType = PlayType.Play };
        });
        // Waits past the half-second fade so that these sounds are not held back.
        Host.Seconds(0.6f);

        // The coin sound's stop is expected after more than 0.7 s and by 0.9 s.
        events.Publish(new CoinsCollectedEvent(5, 0.4f, 0.1f));
        events.Publish(new ItemAddedToTrashCan(new Transform[0]));
        door.gameObject.SetActive(false);
        Host.Frame();
        // The expected posting order is door, trash can, coins, the reverse of the order the
        // triggers happen in.
        Assert.Equal(new[] { "door/close PlaySound", "trashcan/drop PlaySound", "coins PlaySound" }, Posted);

        Host.Seconds(0.7f);
        Assert.DoesNotContain("coins StopSound", Posted);
        Host.Seconds(0.2f);
        Assert.Equal("coins StopSound", Posted.Last());
    }

    [Fact]
    public void OneEventANamePerFrameTheLastWinning()
    {
        LoadAudio();
        Host.Seconds(0.6f);

        Play("a");
        Play("b");
        // Within one frame the last event for a name wins: "a" posts once as a stop, "b" plays,
        // and the unregistered name posts nothing.
        Play("a", PlayType.Stop);
        Play("unknown");
        Host.Frame();

        Assert.Equal(new[] { "a StopSound", "b PlaySound" }, Posted);
    }

    [Fact]
    public void WhileTheScreenFadesOnlySoundsMeantForItOrStoppingPass()
    {
        LoadAudio();

        // With no wait after loading these fall inside the fade. The plain play of "a" is dropped,
        // the fade-out of "b" passes as a stop, and "coins" passes because it is flagged to play
        // during the fade.
        Play("a");
        Play("b", PlayType.FadeOut);
        Play("coins", duringFade: true);
        Host.Frame();

        Assert.Equal(new[] { "coins PlaySound", "b StopSound" }, Posted);
    }

    [Fact]
    public void DelayedSoundsPostAfterTheirDelay()
    {
        LoadAudio();
        Host.Seconds(0.6f);

        Play("a", delay: 1f);
        // 0.9 s into a 1 s delay nothing has posted; 0.2 s more crosses the delay and the play
        // appears.
        Host.Seconds(0.9f);
        Assert.Empty(Posted);
        Host.Seconds(0.2f);
        Assert.Equal(new[] { "a PlaySound" }, Posted);
    }

    [Fact]
    public void TheAudioListenerFollowsTheMainCamera()
    {
        Camera camera = null;
        AudioListener listener = null;
        LoadAudio(() =>
        {
            // This untagged camera must be ignored; the listener has to follow the camera tagged
            // MainCamera.
            new GameObject("Other", typeof(EntityBehaviour), typeof(Camera));
            camera = new GameObject("Main", typeof(EntityBehaviour)).AddComponent<Camera>();
            camera.tag = "MainCamera";
            listener = new GameObject("Listener", typeof(EntityBehaviour)).AddComponent<AudioListener>();
        });

        camera.transform.position = new Vector3(1, 2, 3);
        camera.transform.rotation = Quaternion.Euler(0, 90, 0);
        // One frame is enough for the listener to copy the main camera's position and rotation.
        Host.Frame();

        Assert.Equal(new Vector3(1, 2, 3), listener.transform.position);
        Assert.Equal(camera.transform.rotation, listener.transform.rotation);
    }

    [Fact]
    public void CustomersCarryTheirAmbienceFromEnteringUntilTheyHaveLeft()
    {
        CharacterComponent bip = null;
        LoadAudio(() =>
        {
            bip = new GameObject("Bip", typeof(WalkerComponent), typeof(Animator), typeof(CustomerComponent)).AddComponent<CharacterComponent>();
            var entry = new GameObject("Entry").AddComponent<PathComponent>();
            entry.Waypoints.Add(new GameObject("Door").AddComponent<WaypointComponent>());
            var queue = new GameObject("Customers", typeof(StreamSystem), typeof(QualitySettingsSystem), typeof(CharacterAudioSystem)).AddComponent<QueueingSystem>();
            // SetField fills private lists: one entry path with a single waypoint, one exit path
            // with none, and the two characters to spawn.
            GameHost.SetField(queue, "entryPaths", new List<PathComponent> { entry });
            GameHost.SetField(queue, "exitPaths", new List<PathComponent> { new GameObject("Exit").AddComponent<PathComponent>() });
            var spawning = queue.gameObject.AddComponent<CharacterSpawningSystem>();
            GameHost.SetField(spawning, "spawnedCharacters", new List<GameObject> { bip.gameObject, new GameObject("Moo") });
        });
        // An inactive loop object is registered as a resource under "BipMainAudio". An instance of
        // it is expected to become a child of Bip while Bip enters.
        var loop = new GameObject("BipMainAudio");
        loop.SetActive(false);
        Resources.Register("BipMainAudio", loop);

        // Thirty frames and 0.2 s let spawning and queueing bring Bip into Entering.
        Host.Frames(30);
        Host.Seconds(0.2f);
        Assert.Equal(CharacterState.Entering, bip.State.Value);
        Assert.Equal(bip.transform, bip.AudioInstance.transform.parent);

        // Leaving keeps the ambience; only the later Patrolling state is expected to remove it and
        // leave no child whose name starts with "BipMainAudio".
        bip.State.Value = CharacterState.Leaving;
        Host.Frame();
        Assert.NotNull(bip.AudioInstance);
        bip.State.Value = CharacterState.Patrolling;
        Host.Frame();
        Assert.Null(bip.AudioInstance);
        Assert.DoesNotContain(bip.GetComponentsInChildren<Transform>(), t => t.name.StartsWith("BipMainAudio"));
    }
}
