// The Title scene: the objects kept across scenes, the run's reset, the start button (fade, Open) and the way home through the loading screen.
using HexEditor;
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        static void BuildTitle()
        {
            BuildPersistent();

            // StatusReset resets the map progress (through the scene's HexTileManager), the map inventory, the hand and the stats.
            var map = Build.Go("HexTileManager");
            Build.Add<HexTileManager>(map, ("progressData", Assets.Get<HexTileMapData>("ProgressData"))).enabled = false;
            Build.Add<StatusReset>(Build.Go("StatusReset"),
                ("handData", Asset("HandData")), ("cardData", Asset("CardData")), ("mapInventory", Asset("MapInventory")),
                ("firstMapIn", Asset("FirstMapIn")), ("playerStatusData", Asset("PlayerStatusData")), ("actorData", Assets.Get<ActorData>()));

            var canvas = UiCanvas("TitleCanvas");
            Build.Add<ButtonEventTrigger>(canvas.gameObject);
            Text("TitleText", canvas, "タイピングRPG", new Vector2(0, 250));
            var start = Btn("StartButton", canvas, "はじめる", new Vector2(0, -100));
            var home = Btn("ContinueButton", canvas, "自宅から", new Vector2(0, -220));

            // The loading screen: ContinueButton loads Room behind it.
            var screen = Panel("LoadingScreen", canvas, ScreenSize, Vector2.zero);
            var loading = Build.Add<LoadingScreenManager>(Build.Go("LoadingScreenManager"),
                ("loadingScreen", screen), ("loadingText", Text("LoadingText", screen.transform, "", Vector2.zero)));
            home.onClick.AddListener(() => loading.StartLoading("Room"));

            var changer = Build.Add<ScaneChangerToOpen>(start.gameObject, ("fadeInOut", FadeOverlay(canvas)));
            start.onClick.AddListener(changer.PushButtonSceneChangeToOpen);
        }
    }
}
