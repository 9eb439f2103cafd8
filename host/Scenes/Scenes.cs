// The host's scene builders: each makes the objects and wiring that the scene's jobs need, as Unity's scene file would.
using UnityEngine.SceneManagement;

namespace Host
{
    public static partial class Scenes
    {
        public static void Register()
        {
            SceneManager.builders.Clear();
        }

    }
}
