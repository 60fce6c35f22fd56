/*
 * Keeps a set of randomly chosen character prefabs instantiated in the scene, sized by device
 * performance: four at Medium or above, two below. Raising the limit spawns the shortfall at the
 * default entrance at once, while lowering it removes nobody directly. When a character's state
 * moves from Leaving to Patrolling, an exit event is published. If the count is over the limit or
 * the limit is two, that character loses its walker, is destroyed once the camera rests idle on
 * the table, and is replaced if the count fell below the limit. Replacements cycle through the
 * spawn positions and avoid repeating prefabs within a round.
 */
using System.Collections.Generic;
using AlphaECS;
using AlphaECS.Unity;
using UniRx;
using UnityEngine;
using Zenject;

public class CharacterSpawningSystem : SystemBehaviour 
{
    [Inject]
    private QualitySettingsSystem QualitySettingsSystem { get; set; }

    [Inject]
    private StreamSystem StreamSystem { get; set; }

    [SerializeField]
    private Transform defaultEntrance;

    [SerializeField]
    private List<string> characterPrefabPaths = new List<string>();

    [SerializeField]
    private List<Transform> spawnPositions = new List<Transform>();

    /// <summary>
    /// Index into spawnPositions for the next replacement, wrapped to zero before use when it runs
    /// past the end.
    /// </summary>
    private int spawnIndex;

    /// <summary>
    /// Prefabs used in the current round; it is cleared once it holds as many entries as there are
    /// prefab paths, so each prefab is used once per round.
    /// </summary>
    [SerializeField]
    private List<GameObject> selectedPrefabs = new List<GameObject>();

    [SerializeField]
    private List<GameObject> spawnedCharacters = new List<GameObject>();

    /// <summary>
    /// Last prefab spawned, kept across rounds so a new round cannot open with the prefab that
    /// closed the previous one.
    /// </summary>
    private GameObject previousPrefab;

    private IGroup characters;

    [SerializeField]
    private int maxCharacters;

    [SerializeField]
    private ParticleSystem bipKnockParticles;

    [SerializeField]
    private ParticleSystem hoopaKnockParticles;

    [SerializeField]
    private ParticleSystem mooKnockParticles;

    [SerializeField]
    private ParticleSystem oletteKnockParticles;

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);
        // Only entities with a view, a character and a walker are watched for the leave transition
        // below.
        characters = CreateGroup(typeof(ViewComponent), typeof(CharacterComponent), typeof(WalkerComponent));
    }

    public override void OnEnable()
    {
        base.OnEnable();

        QualitySettingsSystem.Performance
        .DistinctUntilChanged()
        .StartWith(QualitySettingsSystem.Performance.Value)
        .Subscribe(performance => 
        {
            // Example: with 2 spawned and performance rising to Medium, the limit becomes 4 and
            // difference is -2, so two characters spawn at the default entrance; a surplus is left
            // for the leave handler to trim.
            maxCharacters = performance >= DevicePerformance.Medium ? 4 : 2;            
            var difference = spawnedCharacters.Count - maxCharacters;
            if (difference < 0)
            {
                for (int i = 0; i < -difference; i++)
                {
                    SpawnCharacter(defaultEntrance.position);
                }
            }                
        }).AddTo(Disposer);

        characters.OnAdd()
        .Subscribe(entity =>
        {
            var view = entity.GetComponent<ViewComponent>();
            var character = entity.GetComponent<CharacterComponent>();
            var walker = entity.GetComponent<WalkerComponent>();
            // Pairwise emits only from the second value, so StartWith supplies an initial pair of
            // the current state with itself, which cannot match the Leaving-to-Patrolling test.
            character.State
            .Pairwise()
            .StartWith(new UniRx.Pair<CharacterState>(character.State.Value, character.State.Value))
            .DistinctUntilChanged()
            .Subscribe(statePair => 
            {
                if (statePair.Previous == CharacterState.Leaving && statePair.Current == CharacterState.Patrolling)
                {
                    EventSystem.Publish(new CharacterExitedRestaurantEvent(entity));
                    // With a limit of 2, each leaving character is replaced: the count drops from
                    // 2 to 1 on despawn, then one spawns. With a limit of 4, only a surplus goes:
                    // 5 drops to 4 and no spawn follows.
                    if (spawnedCharacters.Count > maxCharacters || maxCharacters == 2)
                    {
                        // The walker is removed and destroyed at once, before the despawn below
                        // waits for the camera.
                        entity.RemoveComponent(walker);
                        GameObject.Destroy(walker);
                        // Despawn waits for the first camera update that targets the table while
                        // idle, and FirstOrDefault ends the subscription after it.
                        StreamSystem.CameraStream
                        .Where(cc => cc.CameraTarget.Value.Type == CameraTargetTag.Table && cc.State.Value == CameraState.Idle)
                        .FirstOrDefault()
                        .Subscribe(_ =>
                        {
                            DespawnCharacter(view);
                            if (spawnedCharacters.Count < maxCharacters)
                            {
                                SpawnCharacter();
                            }                            
                        })
                        .AddTo(Disposer);
                    }
                }                    
            })
            .AddTo(Disposer)
            .AddTo(view.Disposer);
        }).AddTo(Disposer);
    }

    /// <summary>
    /// SpawnCharacter will spawn a random character at the next spawn position.
    /// </summary>
    private void SpawnCharacter()
    {
        // Wraps the index: with three positions, index 3 resets to 0 before use.
        if (spawnIndex > spawnPositions.Count - 1)
        {
            spawnIndex = 0;
        }
        SpawnCharacter(spawnPositions[spawnIndex].position);
        spawnIndex++;
    }

    /// <summary>
    /// SpawnCharacter will spawn a random character at the given position.
    /// </summary>
    /// <param name="position"></param>
    private void SpawnCharacter(Vector3 position)
    {
        // Starts a new round once every prefab path has been used.
        if (selectedPrefabs.Count == characterPrefabPaths.Count)
        {
            selectedPrefabs.Clear();
        }
        var randomIndex = UnityEngine.Random.Range(0, characterPrefabPaths.Count);
        var prefab = Resources.Load<GameObject>("Characters/" + characterPrefabPaths[randomIndex]);
        // Retries recursively with a new random pick when the prefab repeats the last one or was
        // already used this round. Example: a round using A, B, then C ends on C, so after
        // clearing, A or B must come next.
        if (prefab == previousPrefab || selectedPrefabs.Contains(prefab))
        {
            SpawnCharacter(position);
            return;
        }
        previousPrefab = prefab;
        var characterObject = PrefabFactory.Instantiate(prefab, transform, true);
        characterObject.transform.position = position;
        characterObject.transform.rotation = Quaternion.identity;

        var characterComponent = characterObject.GetComponent<CharacterComponent>();

        // Each of the four handled IDs adds its own scene knock particle system to the first
        // particle event entry of the character's AnimationEvents.
        if (characterComponent.ID == CharacterID.Bip)
        {
            characterObject.GetComponent<AnimationEvents>().ParticleEvents[0].ParticleSystems.Add(bipKnockParticles);
        }
        if (characterComponent.ID == CharacterID.Hoopa)
        {
            characterObject.GetComponent<AnimationEvents>().ParticleEvents[0].ParticleSystems.Add(hoopaKnockParticles);
        }
        if (characterComponent.ID == CharacterID.Moo)
        {
            characterObject.GetComponent<AnimationEvents>().ParticleEvents[0].ParticleSystems.Add(mooKnockParticles);
        }
        if (characterComponent.ID == CharacterID.Olette)
        {
            characterObject.GetComponent<AnimationEvents>().ParticleEvents[0].ParticleSystems.Add(oletteKnockParticles);
        }

        // The count in spawnedCharacters is what the limit checks and DespawnCharacter work from.
        spawnedCharacters.Add(characterObject);
        selectedPrefabs.Add(prefab);
    }

    /// <summary>
    /// DespawnCharacter will despawn the character from the characters list.
    /// </summary>
    /// <param name="view"></param>
    private void DespawnCharacter(ViewComponent view)
    {
        // The character object is found through the view's first transform, which has to be the
        // same object added to spawnedCharacters; after destroying it, unused assets are unloaded.
        var characterTransform = view.Transforms[0];
        var index = spawnedCharacters.IndexOf(characterTransform.gameObject);
        spawnedCharacters.RemoveAt(index);
        GameObject.Destroy(characterTransform.gameObject);
        Resources.UnloadUnusedAssets();
    }
}
