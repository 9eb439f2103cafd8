// Stand-in for UnityEngine.CanvasGroup: alpha, interactable and blocksRaycasts for a UI subtree.
using System;

namespace UnityEngine
{
    public partial class CanvasGroup : Behaviour
    {
        private float groupAlpha = 1f;

        public float alpha { get => groupAlpha; set => groupAlpha = Mathf.Clamp01(value); }

        public bool interactable { get; set; } = true;

        public bool blocksRaycasts { get; set; } = true;

        public bool ignoreParentGroups { get; set; }

        // Whether every enabled CanvasGroup on go and its parents allows the flag, stopping after a
        // group that ignores parent groups.
        internal static bool Allows(GameObject go, Func<CanvasGroup, bool> flag)
        {
            for (var t = go.transform; t != null; t = t.parent)
            {
                bool stop = false;
                foreach (var g in t.gameObject.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    if (!flag(g)) return false;
                    stop |= g.ignoreParentGroups;
                }
                if (stop) break;
            }
            return true;
        }
    }
}
