/*
 * Turns AudioEvent messages into Fabric posts. Events are filtered against the scene fade state,
 * collected per frame and reduced to one event per name. Each is then posted either at once or
 * after its own delay, with 3D events tied to their target object.
 */
using AlphaECS.Unity;
using Fabric;
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using Zenject;

public class AudioSystem : SystemBehaviour
{
    [Inject]
    private SceneLoadingSystem SceneLoadingSystem;

    private EventManager FabricManager
    {
        get { return EventManager.Instance; }
    }

    /// <summary>
    /// Maps each PlayType to the Fabric action posted: FadeIn sets volume, FadeOut stops and None
    /// plays. A PlayType missing here throws KeyNotFoundException at post time.
    /// </summary>
    private Dictionary<PlayType, EventAction> EventActionMap;
    /// <summary>
    /// Scratch map reused for every frame's batch and cleared before each use.
    /// </summary>
    private Dictionary<string, AudioEvent> BufferedAudio;

    public AudioSystem()
    {
        EventActionMap = new Dictionary<PlayType, EventAction>
        {
            { PlayType.Play, EventAction.PlaySound },
            { PlayType.Stop, EventAction.StopSound },
            { PlayType.FadeIn, EventAction.SetVolume },
            { PlayType.FadeOut, EventAction.StopSound },
            { PlayType.None, EventAction.PlaySound },
        };

        BufferedAudio = new Dictionary<string, AudioEvent>();
    }

    public override void OnEnable()
    {
        base.OnEnable();

        // Get the current frame playing audio
        EventSystem.OnEvent<AudioEvent>()
            .Where(evt => {
               // While a fade runs, only events flagged PlayDuringFade, plus Stop and FadeOut, get
               // through, so sounds can still be ended mid-fade.
               return SceneLoadingSystem.FadingState.Value == FadeState.None || evt.Options.PlayDuringFade || evt.Options.PlayType == PlayType.Stop || evt.Options.PlayType == PlayType.FadeOut;
            })
            .BatchFrame(1)
            .Subscribe(evts => {
                // Filter any duplicate audio events
                BufferedAudio.Clear();
                // Walking backwards keeps the last event raised for each name, so a Play then a
                // Stop of the same name in one frame posts only the Stop.
                for (int i = evts.Count - 1; i >= 0; i--)
                {
                    string evtName = evts[i].EventName;
                    if (!BufferedAudio.ContainsKey(evtName))
                    {
                        BufferedAudio.Add(evtName, evts[i]);
                    }
                }

                foreach (var evt in BufferedAudio.Values)
                {
                    // Delays approximately equal to zero post in this frame; any other delay goes
                    // through a timer.
                    if (Mathf.Approximately(evt.Options.Delay, 0))
                    {
                        // Post the event immediately
                        if (FabricManager.FindEventNameIndexByName(evt.EventName) == 0)
                            continue;
                        if (evt.Options.Is3D)
                        {
                            FabricManager.PostEvent(evt.EventName, EventActionMap[evt.Options.PlayType], evt.Target);
                        }
                        else
                        {
                            FabricManager.PostEvent(evt.EventName, EventActionMap[evt.Options.PlayType]);
                        }
                    }
                    else
                    {
                        // Delay posting this event
                        var delay = TimeSpan.FromSeconds(evt.Options.Delay);

                        // The event is captured by the closure, so clearing BufferedAudio next
                        // frame does not affect it. The name lookup and 3D check run again when
                        // the timer fires.
                        Observable.Timer(delay)
                            .Subscribe(_ =>
                            {
                                // Post the event immediately
                                if (FabricManager.FindEventNameIndexByName(evt.EventName) == 0)
                                    return;
                                if (evt.Options.Is3D)
                                {
                                    FabricManager.PostEvent(evt.EventName, EventActionMap[evt.Options.PlayType], evt.Target);
                                }
                                else
                                {
                                    FabricManager.PostEvent(evt.EventName, EventActionMap[evt.Options.PlayType]);
                                }
                            })
                            .AddTo(Disposer);
                    }
                }
            })
            .AddTo(Disposer);
    }
}
