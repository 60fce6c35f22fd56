/*
 * Moves a food menu to the ordering customer and back, and aims the camera at it during ordering.
 * For each camera entity, the table camera target is looked up once. For each food menu added
 * after that, the menu's rest pose is saved. For each customer added after that, the customer's
 * state then drives the menu. Ordering aims the camera at the menu target nearest the customer and
 * tweens the menu up to it. Sitting returns the camera to the table and tweens the menu home.
 * Waiting snaps the menu home after one second. A recipe selection while the customer is Ordering
 * sets the animator's Agree parameter.
 */
using AlphaECS;
using AlphaECS.Unity;
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using Zenject;

public class CustomerOrderingSystem : SystemBehaviour
{
    private IGroup foodMenus;
    private IGroup customers;

    private IGroup cameraTargets;

    [Inject]
    StreamSystem StreamSystem { get; set; }

    [Inject]
    CameraEntities CameraEntities { get; set; }

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);
        this.foodMenus = base.CreateGroup(new HashSet<Type>()
        {
          typeof (FoodMenuComponent)
        });
        this.customers = base.CreateGroup(new HashSet<Type>()
        {
            typeof (CharacterComponent),
            typeof (UnityEngine.Animator)
        });
        this.cameraTargets = base.CreateGroup(new HashSet<Type>()
        {
            typeof (CameraTarget)
        });
    }

    public override void OnEnable()
    {
        base.OnEnable();
        this.CameraEntities.OnAdd().Subscribe(delegate (IEntity cameraEntity)
        {
            var cameraComponent = cameraEntity.GetComponent<CameraComponent>();
            // Evaluated once when the camera is added; a Table target added later is not picked
            // up. If none exists yet, FirstOrDefault leaves this null.
            var tableCameraTarget = this.cameraTargets.Entities.Select(e => e.GetComponent<CameraTarget>()).Where(t => t.Type == CameraTargetTag.Table).FirstOrDefault();

            this.foodMenus.OnAdd().Subscribe(delegate (IEntity foodMenuEntity)
            {
                var foodMenu = foodMenuEntity.GetComponent<FoodMenuComponent>();

                if (Devices.AspectRatio == AspectRatio.Tablet)
                {
                    // Applied each time a menu entity is added on a tablet aspect ratio. It lowers
                    // the offset by 0.03 on its y, and the offset is later turned into the
                    // target's space by TransformVector.
                    foodMenu.Offset += UnityEngine.Vector3.up * -0.03f;
                }

                // Declared once per menu, so every customer of this menu shares them: a state
                // change from any customer stops tweens or a timer started for another.
                Tweener FoodMenuMovementTween = null;
                Tweener FoodMenuRotationTween = null;
                IDisposable FoodMenuCloseTimer = null;

                // Rest pose in the parent's space, captured when the menu is added and used for
                // every later close.
                var originalFoodMenuPosition = foodMenu.Root.localPosition;
                var originalFoodMenuRotation = foodMenu.Root.localRotation;

                this.customers.OnAdd().Subscribe(delegate (IEntity entity)
                {
                    var characterComponent = entity.GetComponent<CharacterComponent>();
                    var animator = entity.GetComponent<UnityEngine.Animator>();
                    // Delay before the Waiting case snaps the menu home.
                    var nonInteractableTimer = TimeSpan.FromSeconds(1);

                    // Menus with no camera targets ignore every state change of the customer.
                    characterComponent.State.DistinctUntilChanged().Where(_ => foodMenu.CameraTargets.Length > 0).Subscribe(delegate (CharacterState state)
                    {
                        if (state == CharacterState.Ordering)
                        {
                            // Picks the non-null target nearest the customer in world space; with
                            // targets 2 and 5 units away, the one at 2 wins.
                            var targetCameraTarget = foodMenu.CameraTargets
                                .Where(t => t != null)
                                .OrderBy(t => UnityEngine.Vector3.Distance(characterComponent.transform.position, t.TargetTransform.position))
                                .FirstOrDefault();

                            cameraComponent.CameraTarget.Value = targetCameraTarget;

                            // Both tweens and the close timer are stopped before new tweens start
                            // so an open and a close never fight over the same transform.
                            if (FoodMenuMovementTween != null)
                            {
                                FoodMenuMovementTween.Kill(false);
                            }

                            if (FoodMenuRotationTween != null)
                            {
                                FoodMenuRotationTween.Kill(false);
                            }

                            if (FoodMenuCloseTimer != null)
                            {
                                FoodMenuCloseTimer.Dispose();
                            }

                            // End point is the target's position plus the menu offset scaled and
                            // rotated by the target's transform, reached over 1.333 s while the
                            // menu tilts to 15° on local x.
                            FoodMenuMovementTween = foodMenu.Root.DOMove(targetCameraTarget.TargetTransform.position + targetCameraTarget.TargetTransform.TransformVector(foodMenu.Offset), 1.333f, false);
                            FoodMenuRotationTween = foodMenu.Root.DOLocalRotate(new UnityEngine.Vector3(15, 0, 0), 1.333f, RotateMode.Fast);

                            foodMenu.IsClosed.Value = false;
                        }
                        else if (state == CharacterState.Sitting)
                        {
                            foodMenu.IsOrdering.Value = false;

                            // The camera is sent back to the table only if it is still on one of
                            // this menu's targets; a camera already moved elsewhere is left alone.
                            if (foodMenu.CameraTargets.Contains(cameraComponent.CameraTarget.Value))
                            {
                                cameraComponent.CameraTarget.Value = tableCameraTarget;
                            }

                            if (FoodMenuMovementTween != null)
                            {
                                FoodMenuMovementTween.Kill(false);
                            }

                            if (FoodMenuRotationTween != null)
                            {
                                FoodMenuRotationTween.Kill(false);
                            }

                            if (FoodMenuCloseTimer != null)
                            {
                                FoodMenuCloseTimer.Dispose();
                            }

                            FoodMenuMovementTween = foodMenu.Root.DOLocalMove(originalFoodMenuPosition, 1.8f, false);
                            FoodMenuRotationTween = foodMenu.Root.DOLocalRotateQuaternion(originalFoodMenuRotation, 1.8f);
                            // IsClosed turns true only when this tween finishes; Kill(false) does
                            // not complete a tween, so a close interrupted by a new Ordering
                            // leaves it false.
                            FoodMenuMovementTween.OnComplete(() => { foodMenu.IsClosed.Value = true; });
                        }
                        else if (state == CharacterState.Waiting)
                        {
                            // Unlike Sitting, Waiting leaves the camera where it is.
                            foodMenu.IsOrdering.Value = false;

                            if (FoodMenuMovementTween != null)
                            {
                                FoodMenuMovementTween.Kill(false);
                            }

                            if (FoodMenuRotationTween != null)
                            {
                                FoodMenuRotationTween.Kill(false);
                            }

                            // After one second the menu snaps back to its rest pose without
                            // animating, and only then is marked closed, unless the menu opens or
                            // closes again first.
                            FoodMenuCloseTimer = Observable.Timer(nonInteractableTimer).Subscribe(_ =>
                            {
                                foodMenu.Root.localPosition = originalFoodMenuPosition;
                                foodMenu.Root.localRotation = originalFoodMenuRotation;
                                foodMenu.IsClosed.Value = true;
                            }).AddTo(base.Disposer).AddTo(foodMenu.Disposer);
                        }
                        else
                        {
                            // Any other state only clears IsOrdering, leaving the menu's pose,
                            // tweens and timer as they are.
                            foodMenu.IsOrdering.Value = false;
                        }
                    }).AddTo(base.Disposer).AddTo(foodMenu.Disposer).AddTo(cameraComponent.Disposer).AddTo(characterComponent.Disposer);


                    // Reacts only while this customer is Ordering, so selections made in other
                    // states do not set Agree.
                    base.EventSystem.OnEvent<RecipeSelectedEvent>().Where(_ => characterComponent.State.Value == CharacterState.Ordering).Subscribe(_ =>
                    {
                        animator.SetBool(AnimatorParameters.Agree, true);
                    }).AddTo(base.Disposer).AddTo(foodMenu.Disposer).AddTo(characterComponent.Disposer);
                }).AddTo(base.Disposer).AddTo(foodMenu.Disposer).AddTo(cameraComponent.Disposer);


            }).AddTo(base.Disposer).AddTo(cameraComponent.Disposer);
        }).AddTo(base.Disposer);
    }
}
