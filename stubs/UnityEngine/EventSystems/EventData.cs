// Stand-in for UnityEngine.EventSystems.BaseEventData, PointerEventData and RaycastResult: the data handed to UI handlers.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public partial class BaseEventData
    {
        private readonly EventSystem system;

        public BaseEventData(EventSystem eventSystem) { system = eventSystem; }

        public bool used { get; private set; }

        public void Use() => used = true;

        public void Reset() => used = false;

        /// <summary>
        /// A plain stored value here, not tied to the EventSystem; in Unity, getting or setting it
        /// reads or changes the event system's current selection.
        /// </summary>
        public GameObject selectedObject { get; set; }

        protected EventSystem eventSystem => system;
    }

    public partial class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public Vector2 scrollDelta { get; set; }
        public InputButton button { get; set; }
        public bool dragging { get; set; }
        public int clickCount { get; set; }
        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject rawPointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
        public List<GameObject> hovered { get; } = new List<GameObject>();

        /// <summary>
        /// Prints only position, delta, button and dragging, unlike Unity, whose version lists more
        /// of the pointer state.
        /// </summary>
        public override string ToString() => $"position {position}, delta {delta}, button {button}, dragging {dragging}";
    }

    public partial struct RaycastResult
    {
        public GameObject gameObject { get; set; }
        public BaseRaycaster module;
        public float distance;
        public int index;
        public int depth;
        public int sortingOrder;
        public Vector2 screenPosition;

        public bool isValid => module != null && !ReferenceEquals(gameObject, null) && gameObject != null;

        public void Clear() => this = default;

        public override string ToString() => gameObject == null ? "(none)" : $"{gameObject.name} depth {depth}";
    }
}
