// Stand-in for Fungus's Character and PortraitState: a speaker whose state holds the portrait Image shown for it.
using UnityEngine.UI;

namespace Fungus
{
    public partial class Character : UnityEngine.MonoBehaviour
    {
        private PortraitState state = new PortraitState();

        public PortraitState State => state;
    }

    public partial class PortraitState
    {
        /// <summary>The Image showing this character's portrait on stage, null until one is shown.</summary>
        public Image portraitImage;
    }
}
