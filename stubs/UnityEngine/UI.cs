// Stand-in for the Unity engine: the UI text and the event system that hands a click to the object under it.
using System.Linq;

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text = "";
    }
}

namespace UnityEngine.EventSystems
{
    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }

    public class PointerEventData
    {
        public Vector2 position;
        public GameObject pointerPress;
        public PointerEventData(EventSystem eventSystem) { }
    }

    // On a left click, a ray from the main camera through the mouse finds the object under it; the click handlers
    // on that object, or the nearest parent that has one, are told.
    public class EventSystem : MonoBehaviour
    {
        void Update()
        {
            if (!Input.GetMouseButtonDown(0) || Camera.main == null) return;
            if (!Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out RaycastHit hit)) return;
            for (Transform t = hit.transform; t != null; t = t.parent)
            {
                var handlers = t.GetComponents<IPointerClickHandler>();
                if (handlers.Length == 0) continue;
                var data = new PointerEventData(this) { position = Input.mousePosition, pointerPress = t.gameObject };
                foreach (var h in handlers.ToList()) h.OnPointerClick(data);
                return;
            }
        }
    }
}
