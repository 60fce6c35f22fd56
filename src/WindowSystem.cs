/*
 * Opens and closes windows when their touch areas are clicked, and mirrors the open state to an
 * animator and a stage toggle. Each non-null touch area flips IsOpen on click, but only while the
 * entity is interactable. Every distinct change of IsOpen sets the animator's open parameter and
 * the toggle's isOn value. Subscriptions are tied to both the system's and the view's disposers.
 */
using AlphaECS;
using AlphaECS.Unity;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class WindowSystem : SystemBehaviour
{

	private IGroup windows;

	public override void Initialize (AlphaECS.IEventSystem eventSystem, AlphaECS.IPoolManager poolManager, AlphaECS.GroupFactory groupFactory)
	{
		base.Initialize (eventSystem, poolManager, groupFactory);

		windows = CreateGroup (typeof(WindowComponent), typeof(InteractableComponent), typeof(Animator), typeof(StageToggle));

	}

	public override void OnEnable ()
	{
		base.OnEnable ();

		windows.OnAdd ().Subscribe (entity => {

			var window = entity.GetComponent<WindowComponent> ();
			var interactable = entity.GetComponent<InteractableComponent>();
			// ViewComponent is read even though it is not one of the group's required types; its
			// disposer is used for the subscriptions below.
			var view = entity.GetComponent<ViewComponent> ();
			var animator = entity.GetComponent<Animator>();
			var toggle = entity.GetComponent<StageToggle>();

			foreach(var area in interactable.TouchAreas)
			{
				if (area == null)
				{
					continue;
				}

				area.OnPointerClickAsObservable()
					.Where (a => interactable.IsInteractable.Value)
					.Subscribe (a => window.IsOpen.Value = !window.IsOpen.Value)
					.AddTo (Disposer)
					.AddTo (view.Disposer);
			}

            // DistinctUntilChanged stops repeated writes of the same state from setting the
            // animator and toggle again.
            window.IsOpen.DistinctUntilChanged().Subscribe(isOpen =>
            {
                animator.SetBool(AnimatorParameters.IsOpen, isOpen);
                toggle.isOn.Value = isOpen;
            })
			.AddTo (Disposer)
			.AddTo (view.Disposer);

			

		}).AddTo (Disposer);


	}



}
