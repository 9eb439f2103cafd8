// Temporary stand-in for the Room builder (deleted when the real one lands): a menu canvas with the shop menus.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        static void BuildRoom()
        {
            var cam = Build.Go("Main Camera");
            cam.tag = "MainCamera";
            cam.AddComponent<Camera>();
            Build.Add<EventSystem>(Build.Go("EventSystem"));
            var canvas = Build.Ui("MenuCanvas", null);
            canvas.AddComponent<Canvas>();
            canvas.AddComponent<GraphicRaycaster>();
            var rt = (RectTransform)canvas.transform;
            rt.sizeDelta = new Vector2(Screen.width, Screen.height);
            rt.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            BuildShopMenus(canvas.transform);
        }
    }
}
