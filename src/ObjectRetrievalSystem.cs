/*
 * Pulls food objects to an input anchor when they enter a retriever's trigger area or an
 * ObjectRetrievalEvent names them. Setup waits for the first camera entity. After that, retriever
 * views are shown only for the camera's target type during transitions. Each retriever handles
 * colliders by matching the attached rigidbody to a food entity and making it kinematic. The
 * object is shrunk to zero over 0.25 s, its scale restored, and it is placed at the anchor,
 * dropping onto the food surface below when a raycast hits. Started and completed events bracket
 * this. RetrievingObjects blocks duplicate handling, and InputAnchorTargets mirrors the anchor
 * group's order.
 */
using AlphaECS;
using AlphaECS.Unity;
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Zenject;

public class ObjectRetrievalSystem : SystemBehaviour
{
  [Inject] StreamSystem StreamSystem { get; set; }
  [Inject] CameraEntities CameraGroup { get; set; }

  IGroup ObjectRetrievers;
  IGroup PhysicalFood;

  IGroup InputAnchors;

  CameraComponent Camera;

  /// <summary>
  /// Kept in the same order as InputAnchors.Entities, because removal below goes by index in that
  /// group.
  /// </summary>
  List<Transform> InputAnchorTargets = new List<Transform>();
  /// <summary>
  /// Colliders being retrieved; new trigger entries or events for them are ignored until removal.
  /// </summary>
  List<Collider> RetrievingObjects = new List<Collider>();

  /// <summary>
  /// Shared raycast result, overwritten by each placement callback.
  /// </summary>
  RaycastHit HitInfo;

  const string ObjectRetrieverTag = "ObjectRetriever";

  public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
  {
    base.Initialize(eventSystem, poolManager, groupFactory);
    
    ObjectRetrievers = CreateGroup(typeof(ObjectRetrieverComponent), typeof(CameraTagComponent), typeof(ViewComponent));
    PhysicalFood = CreateGroup(typeof(FoodTypeComponent), typeof(Rigidbody));
    
    InputAnchors = CreateGroup(typeof(InputAnchorComponent));
  }

  public override void OnEnable()
  {
    base.OnEnable();

    // Only the first camera entity is taken, so the rest of setup runs once.
    CameraGroup.OnAdd().FirstOrDefault().Subscribe(entity =>
    {
      Camera = entity.GetComponent<CameraComponent>();
      OnDependenciesLoaded();
    }).AddTo(Disposer);
  }

  void OnDependenciesLoaded()
  {
    StreamSystem.CameraStream.Where(cc => cc.State.Value == CameraState.Transitioning ).Subscribe(cc =>
    {
      ObjectRetrievers.Entities.ForEachRun(e =>
      {
        // We want retrievers to only be active when camera is facing food.
        var view = e.GetComponent<ViewComponent>();
        var cameraTag = e.GetComponent<CameraTagComponent>();
        // Only a retriever whose tag equals the camera target's type keeps its first view
        // transform active.
        view.Transforms[0].gameObject.SetActive( cameraTag.Tag == cc.CameraTarget.Value.Type );
      });
    }).AddTo(Disposer);

    ObjectRetrievers.OnAdd().Subscribe(entity =>
    {
      var objectRetriever = entity.GetComponent<ObjectRetrieverComponent>();
      var cameraTag = entity.GetComponent<CameraTagComponent>();
      var viewComponent = entity.GetComponent<ViewComponent>();

      // Make sure to mod object tag to ObjectRetriever.
      viewComponent.Transforms[0].tag = ObjectRetrieverTag;
      objectRetriever.TriggerArea.tag = ObjectRetrieverTag;

      // Trigger entries count only while the camera faces this retriever's tag; events skip that
      // check but must name the same tag.
      objectRetriever.TriggerArea.OnTriggerEnterAsObservable().Where( _ => Camera.CameraTarget.Value.Type == cameraTag.Tag )
      // Retrieve rigidbodies upon trigger enter.
      .Merge( EventSystem.OnEvent<ObjectRetrievalEvent>().Where( e => e.CameraTag == cameraTag.Tag ).Select( e => e.Collider ) )
      // Ignore previous submissions
      .Where( collider => !RetrievingObjects.Contains( collider ) )
      .Subscribe(collider =>
      {
        // A linear search of the food group; colliders whose attached rigidbody belongs to no food
        // entity are ignored.
        var foodEntity = PhysicalFood.Entities.Where( e => e.GetComponent<Rigidbody>() == collider.attachedRigidbody ).FirstOrDefault();

        if( foodEntity == null )
        {
          return;
        }

        if( collider.attachedRigidbody == null )
        {
          return;
        }

        // An explicit InputAnchor wins; otherwise FindClosestTransform chooses among the anchor
        // transforms whose GameObjects are active in the hierarchy.
        var targetAnchor = objectRetriever.InputAnchor == null ? 
                            viewComponent.Transforms[ 0 ].FindClosestTransform( 
                                    InputAnchorTargets.Where( t => t.gameObject.activeInHierarchy )
                            ) : objectRetriever.InputAnchor.InputAnchor;
        
        // Ignore physics while retrieving
        collider.attachedRigidbody.isKinematic = true;

        // Ignore other triggers
        RetrievingObjects.Add( collider );

        // Stop tracking the object once it is disabled.
        collider.OnDisableAsObservable()
        .TakeWhile( _ => collider != null )
        .Where( _ => RetrievingObjects.Contains( collider ) )
        .FirstOrDefault().Subscribe( _ => 
        {
          RetrievingObjects.Remove( collider );
        }).AddTo(Disposer).AddTo(objectRetriever.Disposer);

        EventSystem.Publish( new ObjectRetrievalStarted( collider ) );
        
        var sequence = DOTween.Sequence();
        // Saved so the scale can be restored after the shrink to zero, before the object is
        // placed.
        var originalScale = collider.attachedRigidbody.transform.localScale;

        var scaleTween = collider.attachedRigidbody.transform.DOScale( Vector3.zero, 0.25f ).OnComplete( 
        delegate ()
        {
          // The object may be destroyed during the 0.25 s shrink; then placement is skipped, but
          // completion is still published and tracking dropped.
          if( collider != null && collider.attachedRigidbody != null )
          {
            collider.attachedRigidbody.transform.localScale = originalScale;

            // Project onto the food from up.
            if( Physics.Raycast( targetAnchor.position, Vector3.down, out HitInfo, 10.0f, LayerMaskUtilities.FoodMask | LayerMaskUtilities.SauceMask ) )
            {
              // The ray goes 10 units down from the anchor against the food and sauce layers. On a
              // hit, the object is moved to the anchor first.
              collider.attachedRigidbody.transform.position = targetAnchor.position;

              // Only the vertical part of the gap between the hit point and the collider's nearest
              // bounds point is kept. For example, a hit at y = 1 and a nearest point at y = 4.5
              // give (0, -3.5, 0), so the move target is 3.5 below the anchor.
              var projection = Vector3.Project( 
                ( HitInfo.point - collider.bounds.ClosestPoint( HitInfo.point ) ), 
                Vector3.up
              );

              var moveTween = collider.attachedRigidbody.transform.DOMove( targetAnchor.position + projection, 0.2f );

              moveTween.OnComplete( delegate ()
              {
                // Physics is restored only once the 0.2 s drop finishes, so the object does not
                // fall while being moved.
                collider.attachedRigidbody.isKinematic = false;
              });
            }
            else
            {
              // Set position to Input Anchor Transform.
              collider.attachedRigidbody.transform.position = targetAnchor.position;
              collider.attachedRigidbody.isKinematic = false;
            }
          }

          EventSystem.Publish( new ObjectRetrievalCompleted( collider ) );
          RetrievingObjects.Remove( collider );
        });

        // The sequence holds only the scale tween, so killing it below leaves any later move tween
        // running.
        sequence.Append( scaleTween );

        // If the rigidbody's GameObject is disabled mid-shrink, the sequence is killed without
        // completing. The scale is not restored, no completed event is published, and untracking
        // is left to the collider's disable handler above.
        collider.attachedRigidbody.OnDisableAsObservable()
        .TakeWhile( _ => collider != null && sequence != null )
        .Subscribe( _ => 
        {
          sequence.Kill();
          sequence = null;
        }).AddTo(Disposer).AddTo(objectRetriever.Disposer);

      }).AddTo(Disposer).AddTo(objectRetriever.Disposer);
    }).AddTo(Disposer);

    // Keep a temporary copy of all InputAnchor's transforms.
    InputAnchors.OnAdd().Subscribe(entity =>
    {
      // Anchors are appended in add order, matching their position in the group.
      InputAnchorTargets.Add( entity.GetComponent<InputAnchorComponent>().InputAnchor );

    }).AddTo(Disposer);

    InputAnchors.OnPreRemove().Subscribe(entity =>
    {
      // On pre-remove the entity is still in the group, so its index is the matching slot in
      // InputAnchorTargets.
      var index = InputAnchors.Entities.IndexOf( entity );
      InputAnchorTargets.RemoveAt( index );

    }).AddTo(Disposer);
  }
}
