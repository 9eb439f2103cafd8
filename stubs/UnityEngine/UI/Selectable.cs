// Stand-in for UnityEngine.UI.Selectable: the interactable state shared by buttons and sliders.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public partial class Selectable : UIBehaviour
    {
        [SerializeField] private bool m_Interactable = true;

        public bool interactable { get => m_Interactable; set => m_Interactable = value; }

        // Interactable itself and no enabled CanvasGroup above it turns interaction off.
        public virtual bool IsInteractable() => m_Interactable && CanvasGroup.Allows(gameObject, g => g.interactable);
    }
}
