/*
 * Plays and stops intro audio in response to intro and scene-load events. When the intro starts
 * for the first time, it publishes the idle music and intro sound effect events. When the kitchen
 * scene loads, it stops the intro sound effect.
 */
namespace Systems.Unity
{
  using AlphaECS.Unity;
  using UniRx;
  using UnityEngine;
  using Zenject;

  public class IntroTransitionAudioSystem : SystemBehaviour
  {
    [Inject]
    private StreamSystem StreamSystem;

    private Fabric.EventManager FabricManager
    {
      get { return Fabric.EventManager.Instance; }
    }

    public override void OnEnable()
    {
      base.OnEnable();

      // ThrottleFrame(5) lets through only the last intro event of a burst, after five quiet
      // frames.
      this.StreamSystem.IntroAudioStream.ThrottleFrame(5).Subscribe((e) =>
      {
        // Audio only starts when the intro had not yet played this session. A replayed visit
        // starts no music here.
        if (e.HasPlayedIntro == false)
        {
          this.EventSystem.Publish(new AudioEvent
            {
              EventName = "music/idle",
              Options = new AudioOptions { PlayType = PlayType.Play, PlayDuringFade = true }
            }
          );

          this.EventSystem.Publish(new AudioEvent
            {
              EventName = "introScene/sfx",
              Options = new AudioOptions { PlayType = PlayType.Play, PlayDuringFade = true }
            }
          );
        }
      }).AddTo(this.Disposer);

      this.StreamSystem.LoadSceneStream.Subscribe(e =>
      {
        // The scene is matched by its full asset path, so renaming or moving that scene stops this
        // from firing.
        if (e.SceneName == "Assets/Prototype/Scenes/OpenKitchen.unity")
        {
          this.EventSystem.Publish(new AudioEvent
            {
              EventName = "introScene/sfx",
              Options = new AudioOptions { PlayType = PlayType.Stop, PlayDuringFade = true }
            }
          );
        }
      }).AddTo(this.Disposer);
    }
  }
}
