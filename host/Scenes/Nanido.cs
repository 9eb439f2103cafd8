// The hex map scene (Nanido): tiles from the selected map data, the walking player, tile events, map camera, fog, HP and panels.
using System.Collections.Generic;
using Cinemachine;
using Enums;
using HexEditor;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        static void BuildNanido()
        {
            // These shared assets are fetched once and passed to every component below that needs
            // them.
            var selected = Assets.Get<SelectedMapData>();
            var status = Assets.Get<PlayerStatusData>();
            var firstMapIn = Assets.Get<FirstMapIn>();
            var actorData = Assets.Get<ActorData>();
            // This adds an EventSystem without checking for one, unlike UiCanvas.
            Build.Add<EventSystem>(Build.Go("EventSystem"));

            // The map and its tiles come first, so their Start runs before the player's.
            var tileManager = Build.Add<HexTileManager>(Build.Go("HexTileManager"), ("mapData", Resources.Load<HexTileMapData>("MapData/" + selected.selectedMapDataName)),
                ("progressData", Assets.Get<HexTileMapData>("ProgressData")), ("firstMapIn", firstMapIn), ("selectedMapData", selected));
            // The canvas is built after the tile manager, so the tile manager comes before every
            // object below.
            var canvas = Build.Canvas("Canvas");
            var player = Build.Go("Player");
            // The Player tag lets other code find this object by tag.
            player.tag = "Player";
            var controller = player.AddComponent<PlayerController>();
            // The controller and the mover live on the same object.
            var mover = player.AddComponent<TileMover>();
            // The marker over the player: an inverted pyramid (built in the editor) that bobs while the player rests.
            var marker = Build.Go("Marker", player.transform);
            // The marker floats 1.5 units above the player's origin.
            marker.transform.localPosition = new Vector3(0, 1.5f, 0);
            marker.AddComponent<MeshFilter>();
            marker.AddComponent<MeshRenderer>();
            // The height and diagonal fields are set first, then Build.Editor runs the component's
            // OnValidate.
            Build.Editor(Build.Add<InvertedPyramid>(marker, ("height", 0.6f), ("longDiagonal", 0.5f)), "OnValidate");
            Build.Add<ObjectFloater>(marker, ("floatAmplitude", 0.3f));

            // Path line and target marker prefabs.
            var line = GameObject.CreatePrefab("PathLine").AddComponent<LineRenderer>();
            // The target marker: a pyramid built at its start.
            var target = GameObject.CreatePrefab("TargetEffect");
            target.AddComponent<MeshFilter>();
            target.AddComponent<MeshRenderer>();
            // The mesh is filled by MeshGenerate on the target object's MeshFilter.
            target.AddComponent<MeshGenerate>();
            Build.Add<PathVisualizer>(Build.Go("PathVisualizer"), ("lineRendererPrefab", line), ("targetEffectPrefab", target));

            // Map camera: a top-down orthographic vcam kept on the plane named as the map, which bounds its panning.
            var cam = Build.Go("Main Camera");
            // The MainCamera tag is what lets Camera.main return this camera.
            cam.tag = "MainCamera";
            var camera = cam.AddComponent<Camera>();
            camera.orthographic = true;
            // At y 20 with a 90-degree pitch about X, the camera looks straight down onto the map.
            NanidoUi.Place(cam, new Vector3(0, 20, 0), Quaternion.Euler(90, 0, 0));
            var vcamGo = Build.Go("CM vcam");
            // The vcam takes the same pose as the real camera, so the first frame does not jump.
            NanidoUi.Place(vcamGo, new Vector3(0, 20, 0), Quaternion.Euler(90, 0, 0));
            var vcam = vcamGo.AddComponent<CinemachineVirtualCamera>();
            // An orthographic size of 10 shows 20 world units from top to bottom of the screen.
            vcam.m_Lens.OrthographicSize = 10;
            // The plane limit sits at y 20, the same height as both cameras.
            Build.Add<CinemachinePlaneLimit>(vcamGo, ("_planePosition", new Vector3(0, 20, 0)));
            var plane = Build.Go(selected.selectedMapDataName);
            // With the 70 by 50 quad centred here, the plane spans x from -32 to 38 and z from -23
            // to 27.
            plane.transform.position = new Vector3(3, 20, 2);
            plane.AddComponent<MeshFilter>().sharedMesh = NanidoUi.Quad(70, 50);
            plane.AddComponent<MeshRenderer>();
            // The minimap stands on the left edge; CameraController slides it out by its width.
            var miniMap = Build.Rect("MiniMap", canvas, 240, 160, 0, 360);
            // With anchors and pivot at the left middle, x 0 puts the minimap's left edge on the
            // screen edge and y 360 lifts it above the centre.
            miniMap.anchorMin = miniMap.anchorMax = miniMap.pivot = new Vector2(0, 0.5f);
            var focus = NanidoUi.Button("FocusButton", canvas, "フォーカス", 820, 300);
            // eventZoom 6 against the lens size of 10 narrows the view to 12 units tall.
            // targetPlanes holds only the plane named after the map.
            Build.Add<CameraController>(Build.Go("CameraController"), ("virtualCamera", vcam), ("focusTarget", player.transform), ("focusButton", focus),
                ("focusIndicator", Build.Rect("FocusIndicator", canvas, 40, 40, 900, 300).gameObject.AddComponent<Image>()), ("tileMover", mover),
                ("playerController", controller), ("dragPanel", miniMap), ("cameraPositionPanel", Build.Rect("View", miniMap, 40, 30, 0, 0)),
                ("selectedMapData", selected), ("eventZoom", 6f), ("targetPlanes", new System.Collections.Generic.List<Transform> { plane.transform }));
            Build.Add<FogController>(Build.Go("FogController"), ("selectedMapData", selected));

            // Stage cut-in, then the first-visit tutorial (three pages).
            var bar = Build.Prefab("BlackBar", 1920, 200).gameObject;
            // The text box prefab carries one empty Text child named Text.
            var box = Build.Prefab("TextBox", 800, 160).gameObject;
            Build.Text("Text", box.transform, "");
            // The cut-in view's own rect is zero-sized; it only hosts the cut-in and works on the
            // canvas transform it is given.
            var cutIn = Build.Add<CutInView>(Build.Rect("CutInView", canvas, 0, 0, 0, 0).gameObject, ("blackBarPrefab", bar), ("textBoxPrefab", box),
                ("canvasTransform", canvas), ("firstMapIn", firstMapIn));
            var tut = Build.Rect("Tutorial", canvas, 1200, 700, 0, 0);
            var pages = new System.Collections.Generic.List<GameObject>();
            // Each page is a single text object on the tutorial panel; the order here is the page
            // order.
            foreach (var (name, text) in new[] { ("Page1", "タイルをクリックして移動します"), ("Page2", "イベントのタイルに止まるとイベントが始まります"), ("Page3", "カードを使うと次の戦闘で効果が出ます") })
                pages.Add(Build.Text(name, tut, text).gameObject);
            // There is one page list, "Map", at index 0, which is the index the MapTutorial event
            // below points to.
            var tutorial = Build.Add<TutorialView>(tut.gameObject, ("tutorialPageLists", new System.Collections.Generic.List<TutorialView.TutorialPageList>
                { new TutorialView.TutorialPageList { listName = "Map", pagePanels = pages } }), ("nextButton", NanidoUi.Button("Next", tut, "次へ", 300, -300)),
                ("previousButton", NanidoUi.Button("Previous", tut, "戻る", -300, -300)), ("closeButton", NanidoUi.Button("Close", tut, "閉じる", 300, -300)),
                ("pageNumberText", Build.Text("PageNumber", tut, "")), ("cutInView", cutIn));
            // The MapTutorial event opens page list 0. Renaming the event or reordering the lists
            // breaks this link.
            Build.Add<TutorialController>(Build.Go("TutorialController"), ("eventManager", Assets.Get<EventManager>()), ("tutorialView", tutorial), ("cutInView", cutIn),
                ("tutorialEvents", new[] { new TutorialController.TutorialEvent { eventName = "MapTutorial", tutorialPageListIndex = 0 } }));

            // HP on the map: the status gauge, and the recovery gauge with its countdown, hung from the top edge (HPRecoveryManager lifts it out by its height).
            var hpPanel = Build.Rect("HPPanel", canvas, 400, 40, -700, 480);
            // The status gauge and HP text sit in the top-left panel at (-700, 480).
            Build.Add<MapPlayerStatusView>(hpPanel.gameObject, ("playerStatusData", status), ("gaugeController", NanidoUi.Gauge(hpPanel)), ("hpText", Build.Text("HPText", hpPanel, "")));
            var recovery = Build.Rect("RecoveryPanel", canvas, 400, 60, 0, 0);
            // The anchors and pivot sit at the top centre, so y 0 puts the panel's top edge on the
            // screen's top edge and the panel hangs down 60 units.
            recovery.anchorMin = recovery.anchorMax = recovery.pivot = new Vector2(0.5f, 1f);
            Build.Add<HPRecoveryManager>(recovery.gameObject, ("playerStatusData", status), ("gaugeController", NanidoUi.Gauge(recovery)),
                ("hpDisplayText", Build.Text("HPDisplay", recovery, "")), ("recoveryTimerText", Build.Text("RecoveryTimer", recovery, "")), ("hpGaugeRect", recovery));
            // PlayerStatusInMap has no UI; it only takes the status, actor and first-visit data.
            Build.Add<PlayerStatusInMap>(Build.Go("PlayerStatusInMap"), ("playerStatusData", status), ("actorData", actorData), ("firstMapIn", firstMapIn));

            // Event banner, stage title list, fade and difficulty choice.
            var banner = Build.Rect("EventBanner", canvas, 400, 100, 0, 400);
            // The treasure prompt is parented to the canvas, not the banner, at y 330.
            Build.Add<EventTypeReceiver>(Build.Go("EventTypeReceiver"), ("eventText", Build.Text("EventText", banner, "")), ("eventObject", banner.gameObject),
                ("eventImage", Build.Rect("EventImage", banner, 80, 80, -150, 0).gameObject.AddComponent<Image>()),
                ("TreasureText", Build.Text("TreasureText", canvas, "宝箱を開けよう", 0, 330).gameObject));
            // The title list is given no inventory, unlike the ESC panel's list below.
            var titles = NanidoUi.ScrollView("TitleScroll", canvas, Assets.Get<WorldListBank>(), null);
            // This fade panel is separate from the Menu overlay and is shared by the difficulty
            // selector and every stage event.
            var fadeGo = Build.Rect("FadePanel", canvas, 1920, 1080, 0, 0).gameObject;
            var group = fadeGo.AddComponent<CanvasGroup>();
            // It starts transparent and lets clicks through until FadeInOut changes it.
            group.alpha = 0;
            group.blocksRaycasts = false;
            var fade = fadeGo.AddComponent<FadeInOut>();
            var selector = Build.Add<DifficultySelector>(Build.Go("DifficultySelector"), ("difficultyData", Assets.Get<DifficultyData>()), ("fadeInOut", fade));
            var diffText = Build.Text("DifficultyText", canvas, "", 0, 250);

            // One object per tile event (found by name from the map data), each with its button.
            void Stage<T>(string name, string label, DifficultyLevel diff, MapEventType type, string sprite) where T : Component
            {
                // Each stage event gets a hidden button at (0, -200) plus the shared selector,
                // fade, title list and difficulty text.
                var c = Build.Add<T>(Build.Go(name), ("eventButton", NanidoUi.Button(name + "Button", canvas, label, 0, -200, false)), ("difficultySelector", selector),
                    ("_eventSprite", Resources.Load<Sprite>("Sprites/" + sprite)), ("diff", diff), ("eventType", type), ("fadePanel", fade),
                    ("scrollPanel", titles.gameObject), ("scrollViewHandler", titles), ("difficultyText", diffText));
                // Only a TreasureEvent takes the actor data; any other T skips this step.
                if (c is TreasureEvent t) t.actorData = actorData;
            }
            // Stage 1-1's two battles, each fixed to its own difficulty level.
            Stage<SceneChangeButton>("BattleEvent1", "突入", DifficultyLevel.W1_101, MapEventType.Battle, "Battle");
            Stage<SceneChangeButton>("BattleEvent2", "突入", DifficultyLevel.W1_102, MapEventType.Battle, "Battle");
            // Stage 1-2's battles.
            Stage<SceneChangeButton>("BattleEvent3", "突入", DifficultyLevel.W1_201, MapEventType.Battle, "Battle");
            Stage<SceneChangeButton>("BattleEvent4", "突入", DifficultyLevel.W1_202, MapEventType.Battle, "Battle");
            // The treasure chest uses the treasure difficulty and sprite; its actor data comes
            // from the check inside Stage.
            Stage<TreasureEvent>("TreasureEvent", "開ける", DifficultyLevel.T_1, MapEventType.Treasure, "Treasure");
            // Simple events get only a hidden button and a sprite loaded from Resources/Sprites.
            void Simple<T>(string name, string label, string sprite) where T : Component
                => Build.Add<T>(Build.Go(name), ("eventButton", NanidoUi.Button(name + "Button", canvas, label, 0, -200, false)), ("_eventSprite", Resources.Load<Sprite>("Sprites/" + sprite)));
            Simple<HealEventButton>("HealEvent", "回復する", "Heal");
            Simple<MultiCardAcquisitionEvent>("CardEvent", "カードを引く", "Card");
            Simple<TestEventButton>("ExtraEvent", "終了", "Extra");
            // The random tile's list: one of these events, by weight.
            Simple<HealEventButton>("RandomHeal", "回復する", "Heal");
            Simple<TestEventButton>("RandomExtra", "終了", "Extra");
            // GameObject.Find only sees active objects, so RandomHeal and RandomExtra must exist
            // before this runs, as they do. With weights of 1 each, the two events are equally
            // likely. The manager is assigned to the tile manager after it was built.
            tileManager.eventProbabilityManager = Build.Add<EventProbabilityManager>(Build.Go("EventProbabilityManager"), ("eventObjectLists", new List<EventObjectList> { new EventObjectList { listName = "Random",
                eventObjectList = { new EventObjectData { eventObject = GameObject.Find("RandomHeal"), probability = 1 }, new EventObjectData { eventObject = GameObject.Find("RandomExtra"), probability = 1 } } } }));

            // ESC panel with the inventory list, the check panel, and the hold toggle.
            var esc = Build.Rect("EscPanel", canvas, 800, 600, 0, 0);
            Build.Text("EscTitle", esc, "メニュー", 0, 250);
            var inventory = NanidoUi.ScrollView("InventoryScroll", esc, Assets.Get<WorldListBank>(), Assets.Get<PlayerInventory>());
            var check = Build.Rect("CheckPanel", canvas, 400, 200, 0, 0).gameObject;
            // The check panel starts hidden.
            check.SetActive(false);
            var hand = BuildHand(canvas, controller);
            // These PlayerController fields are set by name after the fact, because the camera,
            // tutorial, hand UI and inventory list are built after the controller.
            Build.Set(controller, "mainCamera", camera);
            Build.Set(controller, "tutorialView", tutorial);
            Build.Set(controller, "toggleEventWaitButton", NanidoUi.Button("WaitToggle", canvas, "待機", 820, 200));
            Build.Set(controller, "handUI", hand);
            Build.Set(controller, "scrollViewHandler", inventory);
            Build.Set(controller, "escPanel", esc.gameObject);
            Build.Set(controller, "checkPanel", check);
            // Debug: logs the UI element under each left click.
            Build.Add<UIRaycaster>(canvas.gameObject, ("graphicRaycaster", canvas.GetComponent<GraphicRaycaster>()), ("eventSystem", Object.FindObjectOfType<EventSystem>()));
        }

        // Small shapes the Nanido builders repeat.
        static class NanidoUi
        {
            /// <summary>
            /// Sets world position and rotation, not local ones.
            /// </summary>
            public static void Place(GameObject go, Vector3 position, Quaternion rotation)
            {
                go.transform.position = position;
                go.transform.rotation = rotation;
            }

            /// <summary>
            /// A 160 by 50 image button with a label. An inactive button stays hidden until event
            /// code shows it, as every tile event button starts.
            /// </summary>
            public static Button Button(string name, Transform parent, string label, float x, float y, bool active = true)
            {
                var rt = Build.Rect(name, parent, 160, 50, x, y);
                rt.gameObject.AddComponent<Image>();
                Build.Text("Label", rt, label);
                rt.gameObject.SetActive(active);
                return rt.gameObject.AddComponent<Button>();
            }

            public static GaugeController Gauge(Transform parent)
            {
                // The gauge sits 20 units below its parent's centre. Its three children share one
                // 300 by 20 rectangle and are drawn in order, so the fill lies over the grace
                // gauge, which lies over the background.
                var g = Build.Rect("Gauge", parent, 300, 20, 0, -20);
                return Build.Add<GaugeController>(g.gameObject, ("_backgroundGauge", Build.Rect("Background", g, 300, 20, 0, 0).gameObject),
                    ("_graceGauge", Build.Rect("Grace", g, 300, 20, 0, 0).gameObject), ("_gauge", Build.Rect("Fill", g, 300, 20, 0, 0).gameObject));
            }

            // A scroll list of lines with striped line backgrounds.
            public static ScrollViewHandler ScrollView(string name, Transform parent, WorldListBank bank, PlayerInventory inventory)
            {
                var root = Build.Rect(name, parent, 500, 300, 0, 0);
                var viewport = Build.Rect("Viewport", root, 500, 300, 0, 0);
                // The content is 600 tall inside a 300-tall viewport, so the list can scroll by
                // 300 units.
                var content = Build.Rect("Content", viewport, 500, 600, 0, 0);
                var scroll = root.gameObject.AddComponent<ScrollRect>();
                scroll.content = content;
                scroll.viewport = viewport;
                // Lines are 30 tall, so ten lines fill the 300-unit view.
                var line = Build.Prefab("Line", 500, 30).gameObject;
                line.AddComponent<Image>();
                return Build.Add<ScrollViewHandler>(root.gameObject, ("scrollRect", scroll), ("titlesText", Build.Text("Titles", content, "")), ("content", content),
                    ("backgroundContainer", Build.Rect("Lines", root, 500, 300, 0, 0)), ("linePrefab", line), ("worldListBank", bank), ("playerInventory", inventory));
            }

            // A flat rectangle facing up, w by h, centred on its object.
            public static Mesh Quad(float w, float h)
            {
                var m = new Mesh();
                // The corners run around the rectangle in the XZ plane at y 0, centred on the
                // origin; w 70 and h 50 give corners at plus or minus 35 and 25.
                m.vertices = new[] { new Vector3(-w / 2, 0, -h / 2), new Vector3(-w / 2, 0, h / 2), new Vector3(w / 2, 0, h / 2), new Vector3(w / 2, 0, -h / 2) };
                // Seen from above, both triangles wind clockwise, which Unity treats as the front
                // face, so the top-down camera sees the quad.
                m.triangles = new[] { 0, 1, 2, 0, 2, 3 };
                return m;
            }
        }
    }
}
