// The host's scene builders: each makes the objects and wiring that the scene's jobs need, as Unity's scene file would.
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    public static partial class Scenes
    {
        public static void Register()
        {
            SceneManager.builders.Clear();
            SceneManager.builders["Title"] = BuildTitle;
            SceneManager.builders["Gallery"] = BuildGallery;
            SceneManager.builders["Typing"] = BuildTyping;
            SceneManager.builders["Room"] = BuildRoom;
            SceneManager.builders["Story"] = BuildStory;
            SceneManager.builders["Open"] = BuildOpen;
            SceneManager.builders["Nanido"] = BuildNanido;
        }

        // Parts that other files add to a scene: the pause menu (Room and Open) and the room's shop, sale and bag.
        static partial void BuildPauseMenu(Transform canvas);

        static partial void BuildShopMenus(Transform canvas);
    }
}
