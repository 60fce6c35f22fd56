/*
 * Keeps one audio prefab instance per character in step with game events, storing it in the
 * character component's AudioInstance. Entering the restaurant, or a recipe restarting or
 * completing, gives a character its MainAudio variant. A recipe starting gives only the current
 * ordering customer its FridgeAudio variant and strips audio from the other seated customers, and
 * leaving the restaurant removes it. Each swap first destroys the old instance and unloads unused
 * assets. It then creates the new one on the next Update frame from a Resources path built from
 * the character's name plus a suffix.
 */
using System;
using UnityEngine;
using UniRx;
using AlphaECS;
using AlphaECS.Unity;
using Zenject;

public class CharacterAudioSystem : SystemBehaviour
{
    const string MainAudioPathSuffix = "MainAudio";
    const string FridgeAudioPathSuffix = "FridgeAudio";

    [Inject]
    StreamSystem StreamSystem { get; set; }

    [Inject]
    SeatedCustomers SeatedCustomers { get; set; }

    public override void OnEnable()
    {       
        // Captured by the handlers below and set to the latest distinct customer from
        // CustomerStream, so the recipe-start handler can tell which seated customer gets fridge
        // audio; it stays null until the stream emits.
        IEntity orderingCustomer = null;
        StreamSystem.CustomerStream
        .DistinctUntilChanged()
        .Subscribe(e =>
        {
            orderingCustomer = e;
        })
        .AddTo(Disposer);
                
        EventSystem.OnEvent<CharacterPreEnteredRestaurantEvent>()
        .Subscribe(evt => 
        {
            var character = evt.Character.GetComponent<CharacterComponent>();
            // Clears any instance left from an earlier visit so the new one does not sit beside an
            // old one.
            if (character.AudioInstance != null)
            {
                GameObject.Destroy(character.AudioInstance);
                character.AudioInstance = null;
                Resources.UnloadUnusedAssets();
            }
            // Destroy only takes effect at the end of the frame, so the replacement is created a
            // frame later, after the old object is gone; adding it to both disposers cancels the
            // pending creation if either the system or the character is disposed first.
            Observable.NextFrame(FrameCountType.Update)
            .Subscribe(_ =>
            {                
                // Unity appends (Clone) to instantiated object names, so an object named X(Clone)
                // maps to the Resources path XMainAudio.
                var charPrefabName = character.name.Replace("(Clone)", string.Empty) + MainAudioPathSuffix;
                character.AudioInstance = PrefabFactory.Instantiate(Resources.Load<GameObject>(charPrefabName), character.transform, true);
            })                     
            .AddTo(Disposer)
            .AddTo(character.Disposer);            
        }).AddTo(Disposer);

        EventSystem.OnEvent<CharacterExitedRestaurantEvent>()
        .Subscribe(evt => 
        {
            var character = evt.Character.GetComponent<CharacterComponent>();
            if (character.AudioInstance != null)
            {
                GameObject.Destroy(character.AudioInstance);
                character.AudioInstance = null;
                Resources.UnloadUnusedAssets();
            }
        }).AddTo(Disposer);

        // Null values are filtered out, so only real recipe-start signals clear the seated
        // customers' audio.
        StreamSystem.RecipeStartedAndFaded
        .Where(e => e != null)        
        .Subscribe(_ =>        
        {
            foreach (var seatedCustomer in SeatedCustomers.Entities)
            {
                var character = seatedCustomer.GetComponent<CharacterComponent>();
                if (character.AudioInstance != null)
                {
                    GameObject.Destroy(character.AudioInstance);
                    character.AudioInstance = null;
                    Resources.UnloadUnusedAssets();
                }

                // Play fridge sounds.
                if (seatedCustomer == orderingCustomer)
                {
                    // Only the customer last seen on CustomerStream gets fridge audio; other
                    // seated customers stay silent until a restart or completion.
                    Observable.NextFrame(FrameCountType.Update)
                    .Subscribe(__ =>
                    {                    
                        var charPrefabName = character.name.Replace("(Clone)", string.Empty) + FridgeAudioPathSuffix;
                        character.AudioInstance = PrefabFactory.Instantiate(Resources.Load<GameObject>(charPrefabName), character.transform, true);
                    })
                    .AddTo(Disposer)
                    .AddTo(character.Disposer);
                }                
            }
        }).AddTo(Disposer);

        // A restart and a completion both return every seated customer to main audio, undoing the
        // silence set when the recipe started.
        StreamSystem.RecipeRestartedAndFaded.Merge(StreamSystem.RecipeCompletedAndFaded)
        .Where(e => e != null)
        .Subscribe(_ =>
        {
            foreach (var seatedCustomer in SeatedCustomers.Entities)
            {
                var character = seatedCustomer.GetComponent<CharacterComponent>();
                if (character.AudioInstance != null)
                {
                    GameObject.Destroy(character.AudioInstance);
                    character.AudioInstance = null;
                    Resources.UnloadUnusedAssets();
                }

                Observable.NextFrame(FrameCountType.Update)
                .Subscribe(__ =>
                {
                    var charPrefabName = character.name.Replace("(Clone)", string.Empty) + MainAudioPathSuffix;
                    character.AudioInstance = PrefabFactory.Instantiate(Resources.Load<GameObject>(charPrefabName), character.transform, true);
                })                     
                .AddTo(Disposer)
                .AddTo(character.Disposer);
            }
        }).AddTo(Disposer);
    }
}
