// Stand-in for Unity UI's LayoutGroup and GridLayoutGroup: the game only holds a reference to the grid, so no layout is computed.
namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : EventSystems.UIBehaviour
    {
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public GridLayoutGroup() { }
    }
}
