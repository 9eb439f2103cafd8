// Stand-in for UnityEngine.EventSystems.EventSystem: the scene's pointer. The host names the UI object the
// pointer acts on (Click, Enter, Exit, Drag, Scroll) and the event goes to its handlers the Unity way.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems
{
    public partial class EventSystem : UIBehaviour
    {
        private static EventSystem active;

        // The UI objects the pointer is over, deepest first.
        private readonly List<GameObject> hovered = new List<GameObject>();
        private GameObject pointerEnter;

        // The enabled EventSystem of the scene (the last one enabled), or null when there is none.
        public static EventSystem current
        {
            get
            {
                if (active == null || !active.isActiveAndEnabled)
                    active = FindObjectsOfType<EventSystem>().FirstOrDefault(e => e.isActiveAndEnabled);
                return active;
            }
            set => active = value;
        }

        protected virtual void OnEnable() => active = this;

        protected virtual void OnDisable() { if (active == this) active = null; }

        // True while the pointer is over a UI object (between Enter and Exit) that is still active.
        public bool IsPointerOverGameObject() => pointerEnter != null && pointerEnter.activeInHierarchy;

        public bool IsPointerOverGameObject(int pointerId) => IsPointerOverGameObject();

        // ---- host-facing: each returns whether a handler took the event.

        // A left click (press and release) on target: pointer down to the first down handler from target
        // up its parents, pointer up to that same object, and pointer click to the first click handler.
        public bool Click(GameObject target)
        {
            if (!Reachable(target)) return false;
            var data = PointerAt(target);
            data.clickCount = 1;
            data.pressPosition = data.position;
            data.rawPointerPress = target;
            var press = ExecuteEvents.ExecuteHierarchy<IPointerDownHandler>(target, data, (h, d) => h.OnPointerDown((PointerEventData)d));
            var clickTarget = ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
            data.pointerPress = press ?? clickTarget;
            if (press != null)
                ExecuteEvents.Execute<IPointerUpHandler>(press, data, (h, d) => h.OnPointerUp((PointerEventData)d));
            bool clicked = clickTarget != null
                && ExecuteEvents.Execute<IPointerClickHandler>(clickTarget, data, (h, d) => h.OnPointerClick((PointerEventData)d));
            return press != null || clicked;
        }

        // The pointer moves onto target: objects it left get pointer exit, target and each of its
        // parents it was not over yet get pointer enter.
        public bool Enter(GameObject target)
        {
            if (!Reachable(target)) return false;
            var data = PointerAt(target);
            var chain = Chain(target);
            bool any = false;
            foreach (var old in hovered.ToArray())
            {
                if (chain.Contains(old)) continue;
                hovered.Remove(old);
                any |= ExecuteEvents.Execute<IPointerExitHandler>(old, data, (h, d) => h.OnPointerExit((PointerEventData)d));
            }
            pointerEnter = target;
            data.pointerEnter = target;
            foreach (var go in chain)
            {
                if (hovered.Contains(go)) continue;
                hovered.Add(go);
                any |= ExecuteEvents.Execute<IPointerEnterHandler>(go, data, (h, d) => h.OnPointerEnter((PointerEventData)d));
            }
            hovered.Sort((a, b) => Depth(b).CompareTo(Depth(a)));
            return any;
        }

        // The pointer leaves target for empty space: every object it was over gets pointer exit.
        public bool Exit(GameObject target)
        {
            if (target == null || !hovered.Contains(target)) return false;
            var data = new PointerEventData(this) { position = Input.mousePosition, pointerEnter = pointerEnter };
            pointerEnter = null;
            bool any = false;
            foreach (var go in hovered.ToArray())
            {
                hovered.Remove(go);
                any |= ExecuteEvents.Execute<IPointerExitHandler>(go, data, (h, d) => h.OnPointerExit((PointerEventData)d));
            }
            return any;
        }

        // A left-button drag by delta pixels that starts at target: begin drag, drag and end drag go to the
        // first drag handler from target up its parents; the mouse moves by delta on the way.
        public bool Drag(GameObject target, Vector2 delta)
        {
            if (!Reachable(target)) return false;
            var data = PointerAt(target);
            data.pressPosition = data.position;
            var dragTarget = ExecuteEvents.GetEventHandler<IDragHandler>(target);
            if (dragTarget == null) return false;
            data.pointerDrag = dragTarget;
            data.pointerPress = dragTarget;
            ExecuteEvents.Execute<IBeginDragHandler>(dragTarget, data, (h, d) => h.OnBeginDrag((PointerEventData)d));
            data.dragging = true;
            data.delta = delta;
            data.position += delta;
            Input.mousePosition = data.position;
            ExecuteEvents.Execute<IDragHandler>(dragTarget, data, (h, d) => h.OnDrag((PointerEventData)d));
            data.delta = Vector2.zero;
            ExecuteEvents.Execute<IEndDragHandler>(dragTarget, data, (h, d) => h.OnEndDrag((PointerEventData)d));
            data.dragging = false;
            return true;
        }

        // A mouse wheel turn over target (delta.y > 0 scrolls up), sent to the first scroll handler upwards.
        public bool Scroll(GameObject target, Vector2 delta)
        {
            if (!Reachable(target)) return false;
            var data = PointerAt(target);
            data.scrollDelta = delta;
            return ExecuteEvents.ExecuteHierarchy<IScrollHandler>(target, data, (h, d) => h.OnScroll((PointerEventData)d)) != null;
        }

        // ---- helpers

        // A pointer can reach an active object that no CanvasGroup above it keeps from raycasts.
        private static bool Reachable(GameObject go) => go != null && go.activeInHierarchy && CanvasGroup.Allows(go, g => g.blocksRaycasts);

        // Puts the mouse on the centre of target's rect (screen space overlay: world units are pixels).
        private PointerEventData PointerAt(GameObject target)
        {
            if (target.transform is RectTransform rt)
            {
                var c = rt.TransformPoint(rt.rect.center);
                Input.mousePosition = new Vector3(c.x, c.y, 0f);
            }
            var data = new PointerEventData(this)
            {
                position = Input.mousePosition,
                button = PointerEventData.InputButton.Left,
                pointerEnter = pointerEnter,
                pointerCurrentRaycast = new RaycastResult { gameObject = target, screenPosition = Input.mousePosition },
            };
            data.hovered.AddRange(hovered);
            return data;
        }

        private static List<GameObject> Chain(GameObject go)
        {
            var list = new List<GameObject>();
            for (var t = go.transform; t != null; t = t.parent) list.Add(t.gameObject);
            return list;
        }

        private static int Depth(GameObject go)
        {
            int d = 0;
            for (var t = go.transform.parent; t != null; t = t.parent) d++;
            return d;
        }
    }
}
