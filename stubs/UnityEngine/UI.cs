// Stand-in for UnityEngine.UI (Graphic, Image) and UnityEngine.EventSystems (EventSystem,
// PointerEventData, the pointer handlers): only what the game's scripts call, written for this
// project. Engine sends the pointer events each frame.
namespace UnityEngine.UI
{
    // A UI graphic: the pointer is over the UI while it is over an active one.
    public class Graphic : MonoBehaviour
    {
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
    }

    public interface IPointerEnterHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current;

        void Awake()
        {
            current = this;
        }

        public bool IsPointerOverGameObject()
        {
            return Engine.OverGraphic();
        }
    }
}
