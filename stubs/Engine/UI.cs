// Stand-in for the Unity engine: UI components and the event system's pointer click interface.
namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class ScrollRect : Behaviour
    {
        public enum MovementType { Elastic, Clamped }

        public MovementType movementType = MovementType.Elastic;

        // Nothing scrolls by itself here, so there is no movement to stop.
        public void StopMovement() { }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public class PointerEventData { }
}
