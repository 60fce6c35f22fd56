/*
 * Runs the salad lettuce stage: once the bowl, absorb and add-dish toggles and the camera are
 * available, it reacts to salad progression steps and wires each lettuce entity's selection,
 * rotation and leaf dragging. A head must be selected, and a copy spawned after a delay, before
 * leaves can be dragged. Dragging a leaf toward the anchor past a threshold picks it up. Releasing
 * it publishes a record for each sub-leaf, tweens the leaf to the anchor, and turns the sub-leaves
 * into physics bodies. The progression handler and the drag handlers share a ready-to-drag flag,
 * the selected prefab, the list of spawned copies and one rotation tween.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlphaECS;
using AlphaECS.Unity;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UniRx;
using UniRx.Triggers;
using Zenject;

namespace Project
{
    /// <summary>
    /// Event published once for every sub-leaf of a released leaf, carrying that sub-leaf's game
    /// object.
    /// </summary>
    public class RecordLettuceAdd
    {
        public GameObject target;

        public RecordLettuceAdd(GameObject go)
        {
            this.target = go;
        }
    }

    public class SaladSystem : SystemBehaviour
    {
        private Camera MainCamera;
        public GameObject[] LettucePrefabs;
        public GameObject selectedPrefab;
        public Vector3 LeafDragOffset;
        /// <summary>
        /// Copies spawned at Step1 Stage2. They are destroyed and the list is cleared at Step.None
        /// and at the start of both Step1 stages.
        /// </summary>
        public List<GameObject> InstantiatedLettuce = new List<GameObject>();
        [SerializeField] private float LeafTweenTime = 0.5f;
        private IGroup LettuceEntities;
        public Transform LettuceParent;
        [Inject] public StageToggleEntities StageToggleEntities { get; set; }
        [Inject] private StreamSystem StreamSystem { get; set; }
        /// <summary>
        /// One rotation tween is shared by all lettuce heads. It is killed before each new
        /// rotation, so only the latest keeps running.
        /// </summary>
        private Tween LettuceRotationTween, LettuceMovementTween;

        public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
        {
            base.Initialize(eventSystem, poolManager, groupFactory);
            LettuceEntities = CreateGroup(typeof(LettuceComponent), typeof(ViewComponent), typeof(InteractableComponent));
        }

        public override void OnEnable()
        {
            base.OnEnable();

            // Starts false and is shared by the progression handler and every leaf's drag filter.
            // Only the delayed timer below sets it to true.
            var isReadyToDrag = new BoolReactiveProperty();
            var bowlPlateStream = StageToggleEntities.GetStageToggleAsync("Bowl", true);
            var absorbToggleStream = StageToggleEntities.GetStageToggleAsync("Bowl/Container/Absorb", true);
            var addDishToggleStream = StageToggleEntities.GetStageToggleAsync("Bowl/Container/AddDish", true);
            var lettuceTimer = TimeSpan.FromSeconds(1.5f); //Wait for lettuce jump out. Fixed T-9671

            // The subscriptions below are created inside the selector, so they are set up each
            // time the combined stream emits. It first emits after all four sources have produced
            // a value.
            Observable.CombineLatest(bowlPlateStream, absorbToggleStream, addDishToggleStream, StreamSystem.CameraReady, (bowlPlate, absorbToggle, addToggle, cameraEntity) =>
            {
                AddDishComponent addDish = addToggle.GetComponent<AddDishComponent>();
                // This anchor is both the direction a leaf must be pulled toward and the point it
                // tweens to on release.
                InputAnchorComponent inputAnchor = addDish.InputAnchor;
                MainCamera = cameraEntity.GetComponent<Camera>();
                StreamSystem.ProgressionStream.Where(e => e.RecipeName == RecipeType.Salad).Subscribe(x =>
                {
                    if (x.State.Step == Step.None)
                    {
                        InstantiatedLettuce.ForEachRun(i => Destroy(i));
                        InstantiatedLettuce.Clear();
                    }

                    else if (x.State.Step == Step.Step1 && x.State.Stage == Stage.Stage1)
                    {
                        // Step1 Stage1 starts a fresh choice: it clears the spawned copies, the
                        // remembered prefab and the drag flag, and shows every lettuce head again.
                        InstantiatedLettuce.ForEachRun(j => Destroy(j));
                        InstantiatedLettuce.Clear();
                        selectedPrefab = null;
                        isReadyToDrag.Value = false;

                        LettuceEntities.Entities.Select(e => e.GetComponent<LettuceComponent>().gameObject).ForEachRun(g => g.SetActive(true));
                    }
                    else if (x.State.Step == Step.Step1 && x.State.Stage == Stage.Stage2)
                    {
                        // Step1 Stage2 spawns a copy of the selected head. Drag and absorb stay
                        // off until the timer below fires.
                        InstantiatedLettuce.ForEachRun(g => Destroy(g));
                        InstantiatedLettuce.Clear();
                        isReadyToDrag.Value = false;
                        absorbToggle.IsOn = false;
                        // Takes the first head whose IsSelected is true. The selection handler
                        // below clears every other head, so at most one is normally selected.
                        var match = LettuceEntities.Entities.Where(e => e.GetComponent<LettuceComponent>().IsSelected.Value).FirstOrDefault();
                        var lettuce = match.GetComponent<LettuceComponent>();
                        var animator = match.GetComponent<Animator>();

                        if (selectedPrefab == null)
                        {
                            // The prefab is matched by exact name against the selected head. It is
                            // looked up only when none is remembered, and it is cleared only at
                            // Stage1.
                            selectedPrefab = LettucePrefabs
                                .Where(prefab => lettuce != null && prefab.name.Equals(lettuce.name))
                                .FirstOrDefault();
                        }

                        if (selectedPrefab != null)
                        {
                            var go = PrefabFactory.Instantiate(selectedPrefab, LettuceParent, true);
                            InstantiatedLettuce.Add(go);
                            lettuce = go.GetComponent<LettuceComponent>();
                            // The spawned copy is marked selected, and the original head's
                            // animator is deselected below.
                            lettuce.IsSelected.Value = true;

                            if (animator != null && animator.runtimeAnimatorController != null)
                            {
                                animator.Deselect();
                            }

                            // Finds a head whose name is a prefix of the copy's name, excluding
                            // the copy itself, and hides it so only the copy is visible.
                            var inactiveGo = LettuceEntities.Entities
                                .Select(e => e.GetComponent<LettuceComponent>().gameObject)
                                .Where(b => go.name.StartsWith(b.name) && b != go)
                                .FirstOrDefault();

                            if (inactiveGo != null)
                            {
                                inactiveGo.gameObject.SetActive(false);
                            }
                            // Make sure lettuce jump out (Fixed T-9671)
                            Observable.Timer(lettuceTimer).Subscribe(_ =>
                            {
                                isReadyToDrag.Value = true;
                                absorbToggle.IsOn = true;

                            }).AddTo(Disposer).AddTo(bowlPlate.Disposer);
                        }
                    }
                }).AddTo(Disposer).AddTo(bowlPlate.Disposer);

                LettuceEntities.OnAdd().Subscribe(entity =>
                {
                    var ViewComp = entity.GetComponent<ViewComponent>();
                    var lettuce = entity.GetComponent<LettuceComponent>();
                    var interactable = entity.GetComponent<InteractableComponent>();
                    var animator = entity.GetComponent<Animator>();

                    // Each added head subscribes here, so any switch of the shared flag to true
                    // turns the absorb toggle on.
                    isReadyToDrag.DistinctUntilChanged().Subscribe(b =>
                    {
                        if (b) absorbToggle.IsOn = true;

                    }).AddTo(Disposer).AddTo(ViewComp.Disposer).AddTo(bowlPlate.Disposer);

                    // ObserveEveryValueChanged checks the leaf count every frame, and Skip(1)
                    // drops the starting count. Only later changes, which come from released
                    // leaves, rotate the head, and reaching zero destroys it.
                    lettuce.Leaves.ObserveEveryValueChanged(a => a.Count).Skip(1).Subscribe(count =>
                    {
                        if (LettuceRotationTween != null) LettuceRotationTween.Kill(false);
                        if (count == 0)
                        {
                            GameObject.Destroy(lettuce.gameObject);
                            lettuce.gameObject.SetActive(false);
                            return;
                        }
                        Vector3 rotateDegree = new Vector3(0, lettuce.RotateDegree, 0);
                        // LocalAxisAdd rotates relative to the current angle. With a RotateDegree
                        // of 30, three released leaves turn the head by 90 degrees in total.
                        LettuceRotationTween = ShortcutExtensions.DOLocalRotate(target: lettuce.transform, endValue: rotateDegree, duration: 0.5f, mode: RotateMode.LocalAxisAdd);
                    }).AddTo(Disposer).AddTo(ViewComp.Disposer).AddTo(bowlPlate.Disposer);

                    // Selecting one head forces every other head in the group to false, which runs
                    // their deselect branch.
                    lettuce.IsSelected.DistinctUntilChanged().Subscribe(b =>
                    {
                        if (b)
                        {
                            if (animator != null) animator.Select();

                            foreach (IEntity e in LettuceEntities.Entities)
                            {
                                if (e.Equals(entity)) continue;
                                e.GetComponent<LettuceComponent>().IsSelected.Value = false;
                            }
                        }
                        else if (animator != null && animator.runtimeAnimatorController != null)
                        {
                            animator.Deselect();
                        }

                    }).AddTo(Disposer).AddTo(ViewComp.Disposer).AddTo(bowlPlate.Disposer);

                    // A click selects only a head that is not yet selected and is currently
                    // interactable.
                    lettuce
                        .OnPointerClickAsObservable()
                        .Where(_ => !lettuce.IsSelected.Value && interactable.IsInteractable.Value)
                        .Subscribe(e => lettuce.IsSelected.Value = true)
                        .AddTo(Disposer).AddTo(ViewComp.Disposer).AddTo(bowlPlate.Disposer);

                    // Support multiple leaves for drag
                    for (int i = 0; i < lettuce.Leaves.Count; i++)
                    {
                        var leaf = lettuce.Leaves[i];
                        // Each leaf gets its own picked flag, captured by that leaf's drag and
                        // release handlers.
                        var isPicked = false;
                        bool dragPredicate(PointerEventData _) => lettuce.IsSelected.Value && isReadyToDrag.Value;
                        leaf.OnDragAsObservable()
                            .Where(dragPredicate)
                            .Subscribe(e =>
                            {
                                var leafWorldPos = e.pointerCurrentRaycast.worldPosition;
                                if (!isPicked)
                                {
                                    // Rebuilds the pointer's world-space motion for this event.
                                    // The current hit point goes to screen space, the screen delta
                                    // is subtracted to get the previous point, and that point goes
                                    // back to world space.
                                    var scrPos = MainCamera.WorldToScreenPoint(leafWorldPos);
                                    var worldPos = MainCamera.ScreenToWorldPoint(new Vector3(scrPos.x - e.delta.x, scrPos.y - e.delta.y, scrPos.z));
                                    var off = leafWorldPos - worldPos;
                                    var dir = (inputAnchor.InputAnchor.position - leaf.position).normalized;
                                    // The motion is projected onto the direction to the anchor. If
                                    // off is (0,0,0.3) and dir is (0,0,1), dot is 0.3, which picks
                                    // the leaf when PickForce is below 0.3.
                                    var dot = Vector3.Dot(off, dir);

                                    if (dot > lettuce.PickForce)
                                    {
                                        isPicked = true;
                                        EventSystem.Publish<PulledLettuceLeafEvent>(new PulledLettuceLeafEvent());
                                    }
                                }
                                else
                                {
                                    var distanceFromCamera = MainCamera.WorldToScreenPoint(leaf.position);
                                    // Keeps the leaf at its current depth from the camera, and
                                    // pins its height to the head's y plus the drag offset.
                                    var newWorldPos = MainCamera.ScreenToWorldPoint(new Vector3(e.position.x, e.position.y, distanceFromCamera.z));
                                    newWorldPos = new Vector3(newWorldPos.x, lettuce.transform.position.y + LeafDragOffset.y, newWorldPos.z);
                                    // Vector3.Lerp clamps t to 1. At 60 fps t is about 1.67, so
                                    // the leaf snaps to the pointer, and it only trails below 1
                                    // when frames are faster than 100 per second.
                                    leaf.position = Vector3.Lerp(leaf.position, newWorldPos, Time.deltaTime * 100);
                                }
                            }).AddTo(Disposer).AddTo(ViewComp.Disposer).AddTo(bowlPlate.Disposer);

                        // A release also happens when the application pauses. The filter requires
                        // a picked leaf that is still in the list, so each leaf is released once.
                        Observable
                            .Merge(
                                Observable.EveryApplicationPause().Select(_ => true),
                                leaf.OnEndDragAsObservable().Select(_ => true)
                            )
                            .Where(_ => isPicked == true && lettuce.Leaves.Contains(leaf) == true)
                            .Subscribe(_ =>
                            {
                                // GetComponentsInChildren also returns the leaf itself, which is
                                // filtered out. A leaf with no children does nothing and stays in
                                // the list.
                                var subLeaves = leaf.GetComponentsInChildren<Transform>().Where(t => t != leaf).ToArray();
                                if (lettuce == null) { return; }
                                if (subLeaves == null || subLeaves.Length <= 0) { return; }
                                for (int j = 0; j < subLeaves.Length; j++)
                                {
                                    var subLeaf = subLeaves[j];
                                    EventSystem.Publish(new RecordLettuceAdd(subLeaf.gameObject));
                                }
                                // Removing the leaf changes the count watched above, which rotates
                                // the head or destroys it when this was the last leaf.
                                lettuce.Leaves.Remove(leaf);

                                leaf.transform.DOMove(inputAnchor.InputAnchor.position, duration: LeafTweenTime, snapping: false).OnComplete(() =>
                                {
                                    // These checks use Unity's null test, which also catches
                                    // destroyed objects, since the tween completes after a delay.
                                    if (leaf == null) { return; }
                                    if (lettuce == null) { return; }
                                    if (subLeaves == null || subLeaves.Length <= 0) { return; }
                                    for (int j = 0; j < subLeaves.Length; j++)
                                    {
                                        var subLeaf = subLeaves[j];
                                        var rb = subLeaf.GetComponent<Rigidbody>();
                                        rb.isKinematic = false;
                                        // Each sub-leaf becomes a non-kinematic body with a random
                                        // spin between -5 and 5 on each axis, plus a generated box
                                        // collider.
                                        rb.angularVelocity = new Vector3(UnityEngine.Random.Range(-5f, 5f), UnityEngine.Random.Range(-5f, 5f), UnityEngine.Random.Range(-5f, 5f));
                                        SimpleConvexExtensions.CreateBoxCollider(subLeaf.gameObject, subLeaf.GetComponent<MeshFilter>().mesh, 0.5f, 0.6f);
                                    }
                                    // Detaching the children lets the sub-leaves fall on their own
                                    // instead of following the leaf.
                                    leaf.DetachChildren();
                                });
                            })
                        .AddTo(Disposer).AddTo(ViewComp.Disposer).AddTo(bowlPlate.Disposer);
                    }
                }).AddTo(Disposer).AddTo(bowlPlate.Disposer);
                // The value is unused. The selector exists only for the side effects above, and
                // the empty Subscribe keeps the combined stream active.
                return true;
            }).Subscribe().AddTo(Disposer);
        }
    }
}
