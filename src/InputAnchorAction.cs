/*
 * Tweens each direct child of a target to a randomized point near the component's anchor, then
 * rotates it to an angle looked up by food type in the config. If no FoodTypeComponent, active or
 * inactive, sits anywhere under the target, it returns before starting any tween. Every move and
 * rotation uses the given duration and an OutSine ease.
 */
using UnityEngine;
using DG.Tweening;

[CreateAssetMenu(menuName = "Delegate Action/Input Anchor")]
public class InputAnchorAction : ScriptableObject
{
    [SerializeField] private InputAnchorConfig config;

    public virtual void Execute(InputAnchorComponent inputAnchorComponent, Transform target, float duration)
    {
        Transform[] targetChildren = new Transform[target.childCount];
        int i = 0;
        foreach (object child in target)
        {
            targetChildren[i] = child as Transform;
            i++;
        }

        FoodTypeComponent typeComponent = target.GetComponentInChildren<FoodTypeComponent>(true);
        if (typeComponent == null)
        {
            return;
        }
        
        FoodType type = typeComponent.Type;
		
		Vector3 rotation = config.ContainsKey(type) ? config[type] : Vector3.zero;

        // With two or more children, the per-type rotation is dropped and every piece tweens to
        // zero rotation. A food type missing from the config also gives zero.
        if (targetChildren.Length > 1) rotation = Vector3.zero;

        Vector3 inputPosition = inputAnchorComponent.InputAnchor.position;

        foreach (Transform child in targetChildren)
        {
                inputPosition = inputAnchorComponent.InputAnchor.position;
                // A positive Radius scatters points in a horizontal disc, with height taken from
                // SpreadY. Otherwise each axis gets its own range; for example, SpreadX 0..1 adds
                // between 0 and 1 to x.
                if (inputAnchorComponent.Radius > 0)
                {
                    Vector2 randomCirclePos = Random.insideUnitCircle * inputAnchorComponent.Radius;
                    inputPosition.x += randomCirclePos.x;
                    inputPosition.z += randomCirclePos.y;
                    inputPosition.y += Random.Range(inputAnchorComponent.SpreadY.MinValue,
                        inputAnchorComponent.SpreadY.MaxValue);
                }
                else
                {
                    inputPosition += new Vector3(
                        Random.Range(inputAnchorComponent.SpreadX.MinValue, inputAnchorComponent.SpreadX.MaxValue),
                        Random.Range(inputAnchorComponent.SpreadY.MinValue, inputAnchorComponent.SpreadY.MaxValue),
                        Random.Range(inputAnchorComponent.SpreadZ.MinValue, inputAnchorComponent.SpreadZ.MaxValue));
                }

                child.DOMove(inputPosition, duration).SetEase(Ease.OutSine);
                // Snapping to identity first makes DORotate start from zero rotation rather than
                // from the child's current rotation.
                child.rotation = Quaternion.identity;
                child.DORotate(rotation, duration).SetEase(Ease.OutSine);
            }
        
    }
}
