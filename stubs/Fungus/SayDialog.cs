// Stand-in for Fungus's SayDialog: the dialog box that Say commands write to.
using UnityEngine;

namespace Fungus
{
    public partial class SayDialog : MonoBehaviour
    {
        public static SayDialog ActiveSayDialog { get; set; }

        /// <summary>
        /// The active dialog; if there is none (or it was destroyed), the first one in the scene,
        /// else a new empty one, as Fungus makes its default dialog.
        /// </summary>
        public static SayDialog GetSayDialog()
        {
            if (ActiveSayDialog == null)
            {
                ActiveSayDialog = FindObjectOfType<SayDialog>();
                if (ActiveSayDialog == null)
                    ActiveSayDialog = new GameObject("SayDialog").AddComponent<SayDialog>();
            }
            return ActiveSayDialog;
        }
    }
}
