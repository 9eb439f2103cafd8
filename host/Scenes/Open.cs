// The world map (Open): the map camera over one target plane per world, stage markers with locks and enter buttons, region selectors, routes and progress.
using System.Collections.Generic;
using Cinemachine;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        // Stages per world, as WorldProgressData holds them (those with map data and battles the word lists serve); world w's map is centred at x = 60(w-1) on the ground (y 0).
        static readonly int[] OpenStages = { 2, 1 };
        /// <summary>
        /// Builds the world-map scene: a downward orthographic camera, one target plane and one
        /// ground group per world in OpenStages, and a canvas of markers. For each world, the loop
        /// places stage points, a BezierCurve route through them, a four-corner region polygon,
        /// Follow3DObjectUI markers with a UIElementClickDetector, and a WorldSelectorUI entry.
        /// Each per-world list is filled in world order, so index w-1 means world w in every list
        /// and in planeButtons. After the loop, one WorldMapCameraController is built and linked
        /// back into the followers and detectors, and then the selector and managers are built.
        /// Every Enter button triggers SceneChangeToMap, which works through the hidden FadeInOut.
        /// </summary>
        const float OpenCameraHeight = 20f, OpenWorldSpacing = 60f;

        static void BuildOpen()
        {
            // One progress asset is shared by WorldMapUIManager, GameProgressManager and
            // WorldProgressTest.
            var progress = Assets.Get<WorldProgressData>();

            // Cameras: the main camera, driven by an orthographic virtual camera looking straight down from the planes' height.
            var camGo = Build.Go("Main Camera");
            camGo.tag = "MainCamera";
            var cam = camGo.AddComponent<Camera>();
            cam.orthographic = true;
            var vcamGo = Build.Go("CM vcam");
            // The real camera and the virtual camera start at the same pose, 20 units up at the
            // origin, so the first frame matches before Cinemachine takes over.
            vcamGo.transform.position = camGo.transform.position = new Vector3(0f, OpenCameraHeight, 0f);
            // Euler(90, 0, 0) turns the forward axis to point along -Y, so both cameras look
            // straight down at the ground.
            vcamGo.transform.rotation = camGo.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
            var vcam = Build.Add<CinemachineVirtualCamera>(vcamGo);

            // The ground the marker rays hit, and the overview target.
            var ground = Build.Go("RaycastPlane");
            // Centred at x = 30, midway between world 1 (x 0) and world 2 (x 60), so the overview
            // target placed here frames both worlds.
            ground.transform.position = new Vector3(OpenWorldSpacing / 2f, 0f, 0f);
            // A 400 x 400 box that is thin in height covers both worlds' spans, so the marker
            // raycasts hit it anywhere on the map.
            ground.AddComponent<BoxCollider>().size = new Vector3(400f, 0.1f, 400f);
            var overview = Build.Go("OverviewTarget");
            overview.transform.position = ground.transform.position;

            var crt = Build.Canvas("Canvas");
            var canvas = crt.gameObject;
            Build.Add<EventSystem>(Build.Go("EventSystem"));

            // The enter button's target: fade out, then Nanido.
            var fade = Build.Ui("Fade", canvas.transform);
            ((RectTransform)fade.transform).sizeDelta = crt.sizeDelta;
            // The fade starts fully transparent and inactive, so it stays invisible until the
            // scene change turns it on.
            fade.AddComponent<CanvasGroup>().alpha = 0f;
            var fader = Build.Add<FadeInOut>(fade);
            fade.SetActive(false);
            var change = Build.Add<SceneChangeToMap>(Build.Go("SceneChange"), ("fadeInOut", fader));

            // A single "Line" template that every route's BezierCurve receives as its line
            // renderer prefab.
            var line = GameObject.CreatePrefab("Line");
            line.AddComponent<LineRenderer>().material = new Material(Shader.Find("Sprites/Default"));

            // Parallel per-world lists: entry w-1 in each list belongs to world w.
            var planes = new List<Transform>();
            var planeButtons = new List<Button>();
            var follows = new List<Follow3DObjectUI>();
            var detectors = new List<UIElementClickDetector>();
            var routes = new List<BezierCurve>();
            var regions = new List<WorldSelectorUI.SelectorUIElement>();
            // Only world 1 sets this, so it stays null unless OpenStages has at least one world.
            Transform home = null;
            for (int w = 1; w <= OpenStages.Length; w++)
            {
                // World 1 gives cx = 0 and world 2 gives cx = 60.
                float cx = (w - 1) * OpenWorldSpacing;
                // Target plane: its renderer's bounds limit panning, at the camera's height.
                var plane = Build.Go($"Plane{w}");
                // The planes sit at the camera's height (20), not on the ground at y 0.
                plane.transform.position = new Vector3(cx, OpenCameraHeight, 0f);
                // Scaling the unit quad gives 60 x 40 world units. The width equals the world
                // spacing, so Plane1 (x -30 to 30) and Plane2 (x 30 to 90) meet edge to edge at x
                // 30.
                plane.transform.localScale = new Vector3(60f, 1f, 40f);
                plane.AddComponent<MeshFilter>().mesh = OpenQuad();
                plane.AddComponent<MeshRenderer>();
                planes.Add(plane.transform);

                // The world's stages on the ground, its route through them and its region highlight.
                var world = Build.Go($"World{w}");
                world.transform.position = new Vector3(cx, 0f, 0f);
                // Only world 1 gets the Castle, at local x -10. It becomes the single focus target
                // for the Home button.
                if (w == 1) { home = Build.Go("Castle", world.transform).transform; home.localPosition = new Vector3(-10f, 0f, 0f); }
                int n = OpenStages[w - 1];
                var targets = new Transform[n];
                for (int j = 0; j < n; j++)
                {
                    targets[j] = Build.Go($"Stage{j + 1}", world.transform).transform;
                    // For n = 2, stage x is -20 then +20; for n = 1 it is 0. z alternates -6, +6,
                    // so world 1's stages sit at (-20, -6) and (20, 6), and world 2's single stage
                    // sits at (0, -6).
                    targets[j].localPosition = new Vector3(n > 1 ? -20f + 40f * j / (n - 1) : 0f, 0f, j % 2 == 0 ? -6f : 6f);
                }
                // The targets go in stage order, so the route runs from Stage1 to the last stage.
                routes.Add(Build.Add<BezierCurve>(Build.Go($"Route{w}", world.transform), ("points", targets), ("lineRendererPrefab", line)));
                var area = Build.Go($"Area{w}", world.transform);
                area.transform.localPosition = new Vector3(0f, 0.1f, 0f);
                // Corners of a 50 x 30 rectangle in order around its edge, raised 0.1 by the area
                // so the highlight lies above the ground.
                foreach (var (x, z) in new[] { (-25f, -15f), (-25f, 15f), (25f, 15f), (25f, -15f) })
                    Build.Go("Corner", area.transform).transform.localPosition = new Vector3(x, 0f, z);
                // Added only after the four Corner children exist under the area.
                var poly = Build.Add<PolygonMeshGenerator>(area, ("material", new Material(Shader.Find("Standard"))));

                // Stage markers: large (label, enter button), small (label) and lock, placed over each stage.
                var map = Build.Ui($"Map{w}", canvas.transform);
                var elements = new Follow3DObjectUI.UIElement[n];
                for (int j = 0; j < n; j++)
                {
                    // Each stage gets a centre object holding its large marker, its small marker
                    // and its lock.
                    var center = Build.Ui($"Stage{j + 1}", map.transform);
                    var large = Build.Ui("Large", center.transform);
                    ((RectTransform)large.transform).sizeDelta = new Vector2(120f, 60f);
                    OpenText("Label", large.transform, "");
                    // Every stage's Enter button calls the same SceneChangeToMap method.
                    OpenButton("Enter", large.transform, "突入").onClick.AddListener(change.PushButtonSceneChangeToMap);
                    var small = Build.Ui("Small", center.transform);
                    ((RectTransform)small.transform).sizeDelta = new Vector2(60f, 30f);
                    OpenText("Label", small.transform, "");
                    // Element j links marker j to stage point targets[j], so the marker order
                    // follows stage order.
                    elements[j] = new Follow3DObjectUI.UIElement
                    {
                        targetTransform = targets[j],
                        centerCanvasObject = (RectTransform)center.transform,
                        uiElement = (RectTransform)large.transform,
                        smallScaleUIElement = (RectTransform)small.transform,
                        lockUIElement = (RectTransform)OpenText("Lock", center.transform, "鍵").transform,
                    };
                }
                // The world number w tells this follower which world's markers it handles.
                var follow = Build.Add<Follow3DObjectUI>(map, ("uiCamera", cam), ("uiElements", elements), ("worldNumber", w));
                // The detector starts with a new, empty active element.
                var detector = Build.Add<UIElementClickDetector>(map, ("follow3DObjectUI", follow), ("mainCamera", cam),
                    ("raycastPlane", ground), ("activeElement", new UIElementClickDetector.ClickableUIElement()));
                // Set after the detector exists, because the detector was built with the follower
                // and the two must refer to each other.
                follow.uiElementClickDetector = detector;
                follows.Add(follow);
                detectors.Add(detector);

                // Region marker for the overview: its panel, the button that switches to this world's plane, and its lock.
                var region = Build.Ui($"Region{w}", canvas.transform);
                var panel = Build.Ui("Area", region.transform);
                OpenText("Label", panel.transform, $"ワールド{w}");
                // The button index w-1 lines up with planes, so the button for world w switches to
                // Plane{w}.
                planeButtons.Add(OpenButton("Go", region.transform, "行く"));
                regions.Add(new WorldSelectorUI.SelectorUIElement
                {
                    targetTransform = area.transform,
                    canvasObject = (RectTransform)region.transform,
                    areaPanel = panel,
                    polygonMeshGenerator = poly,
                    lockObject = (RectTransform)OpenText("Lock", region.transform, "鍵").transform,
                });
                // Region markers start inactive.
                region.SetActive(false);
            }

            // Map controls: the minimap (drag panel with the view rectangle), the overview and focus buttons.
            var drag = Build.Ui("DragPanel", canvas.transform);
            var drt = (RectTransform)drag.transform;
            // With anchors and pivot at bottom-left, anchoredPosition (20, 20) puts the minimap 20
            // px in from that corner. Its 240 x 160 size has the same 3:2 ratio as a 60 x 40
            // plane.
            drt.anchorMin = drt.anchorMax = drt.pivot = Vector2.zero;
            drt.anchoredPosition = new Vector2(20f, 20f);
            drt.sizeDelta = new Vector2(240f, 160f);
            var view = Build.Ui("View", drag.transform);
            var distant = OpenButton("Overview", canvas.transform, "全体");
            var focus = OpenButton("Home", canvas.transform, "拠点");
            // The controller lives on the virtual camera's object and receives every plane and
            // switch button in world order.
            var controller = Build.Add<WorldMapCameraController>(vcamGo,
                ("virtualCamera", vcam), ("targetPlanes", planes), ("planeSwitchButtons", planeButtons),
                ("focusTargets", new List<Transform> { home }), ("focusButtons", new List<Button> { focus }),
                ("distantButton", distant), ("distantTarget", overview.transform), ("dragPanel", drt),
                ("cameraPositionPanel", (RectTransform)view.transform));
            // These back-references can only be set now, because the controller was built after
            // the loop that made the followers and detectors.
            foreach (var f in follows) f.mapCameraController = controller;
            foreach (var d in detectors) d.worldMapCameraController = controller;
            // The pause menu is added to the canvas before the fade is moved to last.
            BuildPauseMenu(canvas.transform);

            // Managers last, so the markers, routes and highlights have started before the UI manager hides other worlds.
            var manager = Build.Go("WorldMap");
            // The regions list is passed as an array whose order matches world order.
            var selector = Build.Add<WorldSelectorUI>(manager, ("uiCamera", cam), ("selectorUIElements", regions.ToArray()), ("mapCameraController", controller));
            Build.Add<WorldMapUIManager>(manager, ("worldMapCameraController", controller), ("worldSelectorUI", selector),
                ("follow3DObjectUIs", follows), ("uiElementClickDetectors", detectors), ("bezierCurves", routes),
                ("targetPlanes", planes), ("selectedMapData", Assets.Get<SelectedMapData>()), ("worldProgressData", progress));
            Build.Add<GameProgressManager>(manager, ("worldProgressData", progress), ("gameProgressData", Assets.Get<GameProgressData>()));
            Build.Add<WorldProgressTest>(manager, ("worldProgressData", progress));
            // Moving the fade to last sibling makes it draw over every other canvas child,
            // including the markers, buttons and pause menu added after it was created.
            fade.transform.SetAsLastSibling();
        }

        // A flat unit square facing up.
        static Mesh OpenQuad()
        {
            // Seen from above, the vertex order 0, 1, 2 and 0, 2, 3 runs clockwise, so in Unity
            // the quad's front face points up toward the camera.
            var mesh = new Mesh
            {
                vertices = new[] { new Vector3(-0.5f, 0f, -0.5f), new Vector3(-0.5f, 0f, 0.5f), new Vector3(0.5f, 0f, 0.5f), new Vector3(0.5f, 0f, -0.5f) },
                triangles = new[] { 0, 1, 2, 0, 2, 3 },
            };
            mesh.RecalculateBounds();
            return mesh;
        }

        /// <summary>
        /// A named UI object with a TextMeshProUGUI set to the given text. It serves as the labels,
        /// locks and button captions.
        /// </summary>
        static TMP_Text OpenText(string name, Transform parent, string text)
        {
            var t = Build.Add<TextMeshProUGUI>(Build.Ui(name, parent));
            t.text = text;
            return t;
        }

        /// <summary>
        /// A Button with a "Label" text child showing the given caption. The caller adds any click
        /// listener.
        /// </summary>
        static Button OpenButton(string name, Transform parent, string label)
        {
            var b = Build.Add<Button>(Build.Ui(name, parent));
            OpenText("Label", b.transform, label);
            return b;
        }
    }
}
