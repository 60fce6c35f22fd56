/*
 * Snaps condiments onto matching targets. When an object enters a condiment target's absorber
 * Items and has a CondimentComponent whose ContainerType equals the target's Type, it is made
 * kinematic and removed from Items. It is then parented to Target, copying Target's position,
 * rotation and scale, and stored in the target's Condiment value.
 */
using System;
using System.Linq;
using UnityEngine;
using UniRx;
using AlphaECS;
using AlphaECS.Unity;

public class CondimentTransitionSystem : SystemBehaviour {
    IGroup CondimentTargets;

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory) {
        base.Initialize(eventSystem, poolManager, groupFactory);
                
        CondimentTargets = CreateGroup(typeof(CondimentTarget), typeof(AbsorberComponent));
    }

    public override void OnEnable() {
        base.OnEnable();

        CondimentTargets.OnAdd().Subscribe(entity => {
            CondimentTarget target = entity.GetComponent<CondimentTarget>();
            AbsorberComponent absorbComponent = entity.GetComponent<AbsorberComponent>();

            // Reacts to every addition to Items, including those made by
            // AddDishSystem.CheckInContainer; non-matching objects stay in Items.
            absorbComponent.Items.ObserveAdd().Select(item => item.Value).Subscribe(go => {
                CondimentComponent condiment = go.GetComponent<CondimentComponent>();

                if(condiment != null && condiment.ContainerType == target.Type) {
                    Rigidbody rigidbody = go.GetComponent<Rigidbody>();

                    if(rigidbody != null) {
                        rigidbody.isKinematic = true;
                    }

                    absorbComponent.Items.Remove(go);
                    
                    go.transform.SetParent(target.Target);
                    go.transform.position = target.Target.position;
                    go.transform.rotation = target.Target.rotation;
                    // This copies Target's local scale, not its world scale.
                    go.transform.localScale = target.Target.localScale;
                    
                    target.Condiment.Value = go;
                }
                
            }).AddTo(Disposer).AddTo(absorbComponent.Disposer);
        }).AddTo(Disposer);
    }
}
