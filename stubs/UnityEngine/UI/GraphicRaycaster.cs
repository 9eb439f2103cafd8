// Stand-in for UnityEngine.UI.GraphicRaycaster: the raycast-target graphics of its canvas under a screen point,
// frontmost (drawn last: later in hierarchy order) first. Screen space overlay: world units are pixels.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public partial class GraphicRaycaster : BaseRaycaster
    {
        /// <summary>
        /// Unread here; in Unity, true skips graphics facing away from the camera.
        /// </summary>
        public bool ignoreReversedGraphics { get; set; } = true;

        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            var drawOrder = new List<Graphic>();
            foreach (var g in GetComponentsInChildren<Graphic>()) drawOrder.Add(g);
            var hits = new List<(Graphic g, int depth)>();
            for (int depth = 0; depth < drawOrder.Count; depth++)
            {
                var g = drawOrder[depth];
                if (!g.isActiveAndEnabled || !g.raycastTarget) continue;
                // Unity also applies raycast filters such as masks; here only rectangles count.
                if (!RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, eventData.position)) continue;
                if (!CanvasGroup.Allows(g.gameObject, cg => cg.blocksRaycasts)) continue;
                hits.Add((g, depth));
            }
            hits.Reverse();
            var canvas = GetComponent<Canvas>();
            foreach (var (g, depth) in hits)
            {
                resultAppendList.Add(new RaycastResult
                {
                    gameObject = g.gameObject,
                    module = this,
                    depth = depth,
                    index = resultAppendList.Count,
                    sortingOrder = canvas != null ? canvas.sortingOrder : 0,
                    screenPosition = eventData.position,
                });
            }
        }
    }
}
