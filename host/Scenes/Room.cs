// The home room: rooms with walkable outlines, the player, camera and heroine, ambient characters, room events played by a Fungus flowchart, the heroine's menu and the waiting-event parts.
using System.Collections.Generic;
using Fungus;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Info = RoomPlayerMovement;

namespace Host
{
    public static partial class Scenes
    {
        // Story events a stage clear sets waiting (by map name); the shop's key sets "Event_Key". Those listed last play in the room.
        public static readonly List<string> StageEvents = new List<string> { "w1-s01", "w1-s02", "w2-s01" };
        /// <summary>
        /// Builds the home-room scene around one RoomPlayerMovement, which gets its trigger lists
        /// during the build and the rest of its references at the end. Five rooms, spaced 30 apart,
        /// each get a floor with outline markers, a PolygonMeshColliderGenerator and a start point,
        /// at matching indices. The heroine follows the player, and ambient characters are grouped
        /// in an EventCharacterManager. Sofa, bed, door and entrance trigger areas share prompt
        /// canvases. A Fungus flowchart holds the Talk, Sleep and story blocks, each ending with
        /// RestoreToSavedGroundPlaneIndex. BuildPauseMenu and BuildShopMenus must run before the
        /// FindObjectOfType lookups that fetch their menu toggle and shop manager. RoomKit provides
        /// the repeated pieces.
        /// </summary>
        public static readonly List<string> RoomStoryEvents = new List<string> { "w2-s01" };

        static void BuildRoom()
        {
            var events = Assets.Get<EventManager>();
            var affinity = Assets.Get<AffinityData>();
            var situations = Assets.Get<SituationTracker>();
            var goods = Assets.Get<GoodsInventory>();
            // RoomKit makes the MainCamera-tagged camera and a clear black fade overlay. Camera
            // control and the player share both.
            var cam = RoomKit.Camera();
            var camControl = Build.Add<CameraControl>(cam.gameObject, ("mainCamera", cam));
            var fade = RoomKit.Fade();

            // The player: child 0 is the model that turns.
            var player = Build.Go("Player");
            // Kept for rpm.animator, which is assigned near the end of the build.
            var playerAnim = player.AddComponent<Animator>();
            Build.Go("Model", player.transform).AddComponent<SpriteRenderer>();
            var rpm = player.AddComponent<RoomPlayerMovement>();

            // Rooms 0 living room, 1 bedroom, 2 event stage, 3 and 4 the rooms the keys 4002 and 4003 open; room i lies at x = 30 i.
            string[] names = { "居間", "寝室", "イベント", "二号室", "三号室" };
            var rooms = Build.Go("Rooms");
            var floors = Build.Go("Floors");
            var gens = new List<PolygonMeshColliderGenerator>();
            var starts = new List<Transform>();
            var roomObjects = new List<GameObject>();
            // Index i names the room, and the same i indexes gens, starts and roomObjects, so any
            // room index that rpm uses selects all three together.
            for (int i = 0; i < names.Length; i++)
            {
                var room = Build.Go("Room" + i, rooms.transform);
                // Room 1 sits at x 30 and room 4 at x 120. The floor copies this world position.
                room.transform.position = new Vector3(i * 30f, 0f, 0f);
                RoomKit.Label(room.transform, names[i]);
                roomObjects.Add(room);
                var floor = Build.Go("Floor" + i, floors.transform);
                floor.transform.position = room.transform.position;
                floor.AddComponent<MeshFilter>();
                floor.AddComponent<MeshRenderer>();
                // The walkable outline is 10 x 6, with corners from (-5, -3) to (5, 3) around the
                // floor's centre.
                RoomKit.Outline(floor.transform, "Walkable", 0f, 0f, 10f, 6f);
                // Room 2, the event stage, has no no-entry area. The bedroom's 2 x 1 area is
                // shifted to z -2.5, spanning z -3 to -2 along the walkable edge.
                if (i != 2) RoomKit.Outline(floor.transform, "NoEntry", 0f, i == 1 ? -2.5f : 0f, 2f, 1f);
                gens.Add(floor.AddComponent<PolygonMeshColliderGenerator>());
                var start = Build.Go("Start" + i, floor.transform);
                // Players start at local x -3, except on the event stage, where they start at its
                // centre.
                start.transform.localPosition = new Vector3(i == 2 ? 0f : -3f, 0f, 0f);
                starts.Add(start.transform);
            }

            // The heroine follows the player; the ambient characters stand in the rooms, one per group drawn while she is away.
            var heroine = Build.Go("Heroine");
            var heroineAnim = heroine.AddComponent<Animator>();
            // The heroine starts on the idle_loop clip name, like the ambient characters below.
            heroineAnim.currentClipName = "idle_loop";
            var heroineSprite = Build.Go("Sprite", heroine.transform);
            heroineSprite.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Sprites/Heroine1");
            Build.Add<Billboard>(heroineSprite, ("mainCamera", cam));
            // The heroine follows the player's transform and movement and stops 1.5 units away.
            var follower = Build.Add<CharacterFollower>(heroine, ("player", player.transform), ("playerMovement", rpm), ("animator", heroineAnim), ("stopDistance", 1.5f));
            var grouped = new List<EventCharacterManager.GroupedObject>();
            // Places a labelled idle character under a room, so it moves with that room, and
            // records it with its group. The order of the calls sets the grouped indices: 0 is the
            // sofa heroine and 3 is the bed cat.
            void Ambient(string name, string group, int room, float x, float z)
            {
                var go = Build.Go(name, roomObjects[room].transform);
                go.transform.localPosition = new Vector3(x, 0f, z);
                var anim = go.AddComponent<Animator>();
                anim.currentClipName = "idle_loop";
                RoomKit.Label(go.transform, name);
                grouped.Add(new EventCharacterManager.GroupedObject { gameObject = go, group = group });
            }
            Ambient("ソファのヒロイン", "ヒロイン", 0, -1f, 2.8f);
            Ambient("台所のヒロイン", "ヒロイン", 0, 4f, 2.5f);
            Ambient("窓辺のネコ", "ネコ", 1, -3f, 2.5f);
            Ambient("ベッドのネコ", "ネコ", 1, 3f, 2.8f);
            // The manager gets the grouped characters along with the follower and the movement.
            var ecm = Build.Add<EventCharacterManager>(Build.Go("EventCharacterManager"),
                ("groupedObjects", grouped), ("characterFollower", follower), ("roomPlayerMovement", rpm));

            // Door, event, bed and entrance colliders with their prompt canvases.
            var prompts = RoomKit.Canvas("Prompts");
            // Prompts start hidden, and one prompt may serve several colliders. For example, talk
            // serves every sofa.
            GameObject Prompt(string name, string text)
            {
                var p = Build.Ui(name, prompts.transform);
                RoomKit.Text("Text", p.transform, text);
                p.SetActive(false);
                return p;
            }
            var triggers = Build.Go("Triggers");
            // Converts room-local x to world x with room * 30 + x. Door1 at room 1, x -4.5, lands
            // at 25.5. RoomKit.Area sets a world position, so the Triggers object's own position
            // does not shift the areas.
            MeshCollider Area(string name, int room, float x, float z, float w, float d) => RoomKit.Area(name, triggers.transform, room * 30f + x, z, w, d);
            GameObject toBedroom = Prompt("ToBedroom", "E: 寝室へ"), toLiving = Prompt("ToLiving", "E: 居間へ"), talk = Prompt("TalkPrompt", "E: 話しかける"),
                bed = Prompt("BedPrompt", "E: 寝る"), entrance = Prompt("EntrancePrompt", "E: 見送る/迎える");
            // associatedIndex is the room the door leads to: the living-room door goes to 1
            // (bedroom) and the bedroom door goes back to 0.
            rpm.colliderInfos = new List<Info.ColliderInfo>
            {
                new Info.ColliderInfo { collider = Area("Door0", 0, 4.5f, 0f, 1f, 2f), associatedIndex = 1, canvas = toBedroom },
                new Info.ColliderInfo { collider = Area("Door1", 1, -4.5f, 0f, 1f, 2f), associatedIndex = 0, canvas = toLiving },
            };
            // Both events target room 2, the event stage. relatedGroupedObjectIndex ties the sofa
            // to grouped object 0 (sofa heroine) and the bed to 3 (bed cat).
            rpm.eventColliderInfos = new List<Info.EventColliderInfo>
            {
                new Info.EventColliderInfo { collider = Area("Sofa0", 0, -1f, 2.2f, 2f, 1.2f), targetIndex = 2, canvas = talk, relatedGroupedObjectIndex = 0, eventname = "Talk" },
                new Info.EventColliderInfo { collider = Area("Bed1", 1, 3f, 2.2f, 2f, 1.2f), targetIndex = 2, canvas = bed, isBed = true, relatedGroupedObjectIndex = 3, eventname = "Sleep" },
            };
            // The entrance sends the heroine out or calls her back.
            rpm.specialColliderInfos = new List<Info.SpecialColliderInfo>();
            // Room 0 already has its sofa from the list above, so only rooms 3 and 4 add a sofa
            // and bed here. These set no relatedGroupedObjectIndex. Every listed room gets an
            // entrance at local x -4.5.
            foreach (int room in new[] { 0, 3, 4 })
            {
                if (room > 0)
                {
                    rpm.eventColliderInfos.Add(new Info.EventColliderInfo { collider = Area("Sofa" + room, room, -1f, 2.2f, 2f, 1.2f), targetIndex = 2, canvas = talk, eventname = "Talk" });
                    rpm.eventColliderInfos.Add(new Info.EventColliderInfo { collider = Area("Bed" + room, room, 3f, 2.2f, 2f, 1.2f), targetIndex = 2, canvas = bed, isBed = true, eventname = "Sleep" });
                }
                var info = new Info.SpecialColliderInfo { collider = Area("Entrance" + room, room, -4.5f, 0f, 1f, 2f), canvas = entrance, onInteract = new UnityEvent() };
                // Each entrance flips the follower's visibility, so one press sends the heroine
                // out and the next calls her back.
                info.onInteract.AddListener(() => follower.isVisible = !follower.isVisible);
                rpm.specialColliderInfos.Add(info);
            }

            // Fungus: "EventCheck" and one message block per room event, each ending the event through RestoreToSavedGroundPlaneIndex.
            var heroineChar = RoomKit.Dialog();
            var fcGo = Build.Go("Flowchart");
            var flowchart = fcGo.AddComponent<Flowchart>();
            var anims = Assets.Get<CompletedAnimationsData>();
            // Each call to one of these local factories adds a new command component to the
            // flowchart object, so no two blocks share a command instance.
            Command Say(string text) => RoomKit.Say(fcGo, heroineChar, text);
            Command Hide() => Build.Add<HideSayDialogCommand>(fcGo, ("autoProceed", true), ("waitTime", 1f));
            // amount is the affinity gain, and situation is the title recorded in the situation
            // tracker.
            Command Done(int amount, string situation) => Build.Add<AnimComplete>(fcGo, ("affinityAmount", amount), ("affinityData", affinity), ("situationTracker", situations), ("situationTitle", situation));
            Command Gallery(string anim) => Build.Add<AddAnimationToCompletedCommand>(fcGo, ("completedAnimationsData", anims), ("animationName", anim));
            Command FadeOut() => Build.Add<FadeInOutCommand>(fcGo, ("fadeAction", FadeInOutCommand.FadeType.FadeOut), ("fadeInOutController", fade));
            Command End()
            {
                var end = Build.Add<InvokeEvent>(fcGo);
                ((UnityEvent)Build.Get(end, "staticEvent")).AddListener(rpm.RestoreToSavedGroundPlaneIndex);
                return end;
            }
            // EventCheck enlarges the heroine's portrait to 1.2 and then checks affinity against
            // 0.
            RoomKit.Block(fcGo, "EventCheck", Build.Add<ChangePortraitScale>(fcGo, ("character", heroineChar), ("newScale", new Vector3(1.2f, 1.2f, 1.2f))),
                Build.Add<AffinityConditionCommand>(fcGo, ("affinityData", affinity), ("conditionAffinityValue", 0)));
            // Commands run in the order given. Talk gives 10 affinity and runs EndRandomExecute
            // before the fade; Sleep gives 5 and has no EndRandomExecute.
            RoomKit.Block(fcGo, "Talk", Say("おかえりなさい！今日はどんな一日だった？"), Hide(), Done(10, "おしゃべり"), Gallery("Talk"),
                Build.Add<EndRandomExecute>(fcGo), FadeOut(), End());
            RoomKit.Block(fcGo, "Sleep", Say("おやすみなさい。また明日ね。"), Hide(), Done(5, "添い寝"), Gallery("Sleep"), FadeOut(), End());
            // Only the room story events, currently "w2-s01", get a block, each named after its
            // event.
            foreach (var name in RoomStoryEvents) RoomKit.StoryBlock(fcGo, heroineChar, name);
            Build.Add<FungusEventManager>(Build.Go("FungusEventManager"), ("fadeInOut", fade), ("roomPlayerMovement", rpm), ("flowchart", flowchart),
                ("eventFlags", events), ("affinityData", affinity));

            // The menu: the last completed story event, the heroine's page, the pause menu and the shop.
            var menu = RoomKit.Canvas("Menu");
            var progress = Build.Ui("EventProgress", menu.transform);
            // Text entries come from Stories, one per story, pairing its name with its title.
            Build.Add<EventProgressDisplay>(progress, ("eventManager", events), ("eventTextDisplay", RoomKit.Text("Text", progress.transform)), ("eventTexts", EventTexts()));
            var page = Build.Ui("HeroinePage", menu.transform);
            var t = page.transform;
            // The G toggle's lock is an image with text; the N toggle's lock is a plain UI object
            // with text.
            var gButton = RoomKit.Button("IsGButton", t, "isG");
            var gLock = RoomKit.Img("IsGLock", t);
            RoomKit.Text("Text", gLock.transform, "ロック中");
            var nButton = RoomKit.Button("IsNButton", t, "isN");
            var nLock = Build.Ui("IsNLock", t);
            RoomKit.Text("Text", nLock.transform, "ロック中");
            var slot = Build.Ui("Goods4001", t);
            var goodsButton = Build.Add<GoodsButtonController>(slot, ("itemNameText", RoomKit.Text("Name", slot.transform)), ("itemImage", RoomKit.Img("Image", slot.transform)),
                ("itemButton", slot.AddComponent<Button>()), ("quantityText", RoomKit.Text("Quantity", slot.transform)), ("value1Text", RoomKit.Text("Value1", slot.transform)));
            var portraits = new List<Sprite>();
            // Portraits Heroine1 to Heroine3, loaded from Resources in that order.
            for (int i = 1; i <= 3; i++) portraits.Add(Resources.Load<Sprite>("Sprites/Heroine" + i));
            // Both gating event names, "w1-s01" and "w1-s02", are in StageEvents, so stage clears
            // unlock the G and N toggles.
            var heroineMenu = Build.Add<HeroineMenuController>(page, ("portraitImage", RoomKit.Img("Portrait", t)),
                ("isGToggleButton", gButton), ("isGImage", RoomKit.Img("IsGImage", gButton.transform)), ("toggleDisabledImage", gLock),
                ("isNToggleButton", nButton), ("isNToggleLockPanel", nLock), ("hukuIcon", RoomKit.Img("HukuIcon", nButton.transform)),
                ("affinityGaugeFillImage", RoomKit.Img("AffinityFill", t)), ("levelText", RoomKit.Text("Level", t)),
                ("goodsButtonController", goodsButton), ("goodsInventory", goods), ("playerItemData", Assets.Get<PlayerItemData>()),
                ("situationTitleText", RoomKit.Text("SituationTitles", t)), ("situationCountText", RoomKit.Text("SituationCounts", t)),
                ("portraitSprites", portraits), ("affinityData", affinity), ("situationTracker", situations),
                ("eventManager", events), ("isGEventName", "w1-s01"), ("isNEventName", "w1-s02"));
            RoomKit.Button("Next", t, "次", heroineMenu.NextPortrait);
            RoomKit.Button("Previous", t, "前", heroineMenu.PreviousPortrait);
            RoomKit.Button("Close", t, "閉じる", () => page.SetActive(false));
            // The page starts hidden, so the HeroineButton refreshes affinity and situations each
            // time it opens the page.
            page.SetActive(false);
            RoomKit.Button("HeroineButton", menu.transform, "ヒロイン", () =>
            {
                page.SetActive(true);
                heroineMenu.RefreshAffinityUI();
                heroineMenu.RefreshSituationText();
            });
            BuildPauseMenu(menu.transform);
            BuildShopMenus(menu.transform);
            // The true argument includes inactive objects. The lookup only finds something because
            // BuildPauseMenu ran just before. If none is found, menuToggle is null for both the
            // camera and the movement.
            var pause = Object.FindObjectOfType<DynamicCanvasController>(true);
            var menuToggle = pause != null ? pause.menuToggleController : null;
            camControl.canvasToggleController = menuToggle;

            // These lists are indexed in parallel, and the item mappings point into them: key 4002
            // opens room 3 and key 4003 opens room 4.
            rpm.meshGenerators = gens;
            rpm.startPositions = starts;
            rpm.roomObjects = roomObjects;
            rpm.itemGroundPlaneMappings = new List<Info.ItemGroundPlaneMapping>
            {
                new Info.ItemGroundPlaneMapping { itemId = 4002, groundPlaneIndex = 3 }, new Info.ItemGroundPlaneMapping { itemId = 4003, groundPlaneIndex = 4 },
            };
            rpm.mainCamera = cam;
            // The camera stays 30 units behind the player along -z.
            rpm.cameraOffset = new Vector3(0f, 0f, -30f);
            rpm.animator = playerAnim;
            rpm.canvasToggleController = menuToggle;
            rpm.cameraControl = camControl;
            rpm.fadeInOut = fade;
            rpm.playerStatusData = Assets.Get<PlayerStatusData>();
            rpm.characterManager = ecm;
            rpm.characterFollower = follower;
            rpm.goodsInventory = goods;
            // The shop manager can only be found because BuildShopMenus ran above. The true
            // argument includes inactive objects.
            rpm.shopInventoryManager = Object.FindObjectOfType<ShopInventoryManager>(true);

            // The camera goes orthographic, pixel-perfect for the heroine's sprite, during an event; the event room's picture keeps 1 texel per pixel.
            var pixel = Build.Add<PixelPerfectCameraAdjuster>(cam.gameObject, ("mainCamera", cam), ("targetObject", heroineSprite));
            // The pixel-perfect handlers follow the movement's event start and end.
            rpm.OnEventStart += pixel.HandleOnEventStart;
            rpm.OnEventEnd += pixel.HandleOnEventEnd;
            // The picture lives in room 2, the event stage, with its own event_loop clip and
            // pixel-perfect sprite.
            var picture = Build.Go("Picture", roomObjects[2].transform);
            picture.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Sprites/Heroine2");
            var pictureAnim = picture.AddComponent<Animator>();
            pictureAnim.currentClipName = "event_loop";
            Build.Add<PixelPerfectSprite>(picture, ("mainCamera", cam));
            // The living room's front pillar is see-through so the player behind it stays visible.
            var pillar = Build.Go("Pillar", roomObjects[0].transform);
            pillar.transform.localPosition = new Vector3(2f, 0f, -2f);
            pillar.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
            // Only the pillar itself is listed, at transparency 0.3.
            Build.Add<TransparencyController>(pillar, ("objectsToMakeTransparent", new List<TransparencyController.ObjectTransparency>
                { new TransparencyController.ObjectTransparency { gameObject = pillar, transparency = 0.3f } }));

            // Waiting story events: the loader (kept across scenes), the checker a stage clear calls, the debug T key, the N/G keys (on the picture; the follower drives the characters' isN).
            Build.Add<EventSceneLoader>(Build.Go("EventSceneLoader"), ("eventManager", events), ("storySceneExceptionList", new List<string>(RoomStoryEvents) { "MapTutorial" }));
            // A copy of StageEvents, so the checker cannot change the static list.
            Build.Add<EventStringChecker>(Build.Go("EventStringChecker"), ("eventManager", events), ("predefinedEventNames", new List<string>(StageEvents)));
            Build.Add<EventTestScript>(Build.Go("EventTestScript"), ("roomPlayerMovement", rpm));
            // The toggle drives only the picture's animator.
            Build.Add<AnimatorToggleController>(Build.Go("AnimatorToggleController"), ("animators", new List<Animator> { pictureAnim }));
            // The EventSystem lets UI buttons in this scene receive clicks.
            Build.Add<EventSystem>(Build.Go("EventSystem"));
        }

        // The text EventProgressDisplay shows for the last completed story event.
        static List<EventProgressDisplay.EventText> EventTexts()
        {
            // One entry per story, in the order of Stories.
            var list = new List<EventProgressDisplay.EventText>();
            foreach (var story in Stories) list.Add(new EventProgressDisplay.EventText { eventName = story.name, eventTextContent = story.title });
            return list;
        }
    }

    // Shapes the Room and Story builders repeat.
    static class RoomKit
    {
        /// <summary>
        /// The MainCamera tag lets Camera.main find this camera.
        /// </summary>
        public static Camera Camera()
        {
            var go = Build.Go("Main Camera");
            go.tag = "MainCamera";
            return go.AddComponent<Camera>();
        }

        /// <summary>
        /// Returns the canvas's GameObject so callers can parent UI objects to it.
        /// </summary>
        public static GameObject Canvas(string name) => Build.Canvas(name).gameObject;

        /// <summary>
        /// Text defaults to an empty string.
        /// </summary>
        public static TextMeshProUGUI Text(string name, Transform parent, string text = "")
        {
            var t = Build.Ui(name, parent).AddComponent<TextMeshProUGUI>();
            t.text = text;
            return t;
        }

        public static Image Img(string name, Transform parent) => Build.Ui(name, parent).AddComponent<Image>();

        public static Button Button(string name, Transform parent, string label, UnityAction onClick = null)
        {
            var go = Build.Ui(name, parent);
            // The Image gives the button a graphic that UI raycasts can hit.
            go.AddComponent<Image>();
            var b = go.AddComponent<Button>();
            Text("Text", go.transform, label);
            // The listener is optional, so callers can wire the button later.
            if (onClick != null) b.onClick.AddListener(onClick);
            return b;
        }

        // A world text naming what stands there (the console's view of a sprite).
        public static void Label(Transform parent, string text) => Build.Ui("Label", parent).AddComponent<TextMeshPro>().text = text;

        // The black overlay FadeInOut drives, clear at the start.
        public static FadeInOut Fade()
        {
            var go = Canvas("Fade");
            // Sorting order 100 draws the fade above canvases left at the default order.
            go.GetComponent<Canvas>().sortingOrder = 100;
            var group = go.AddComponent<CanvasGroup>();
            group.alpha = 0f;
            // While clear, the overlay neither shows nor catches clicks.
            group.blocksRaycasts = false;
            go.AddComponent<Image>().color = Color.black;
            return go.AddComponent<FadeInOut>();
        }

        // A flat rectangle facing up, centred at (x, z): the shape a MeshCollider trigger area has in the scene.
        public static MeshCollider Area(string name, Transform parent, float x, float z, float w, float d)
        {
            var go = Build.Go(name, parent);
            // Position is set in world space, so the parent's offset does not move the area.
            go.transform.position = new Vector3(x, 0f, z);
            // Corners run ±w/2, ±d/2 around the centre. Door0 (x 4.5, w 1, d 2) covers x 4 to 5
            // and z -1 to 1.
            var mesh = new Mesh
            {
                vertices = new[] { new Vector3(-w / 2, 0f, -d / 2), new Vector3(-w / 2, 0f, d / 2), new Vector3(w / 2, 0f, d / 2), new Vector3(w / 2, 0f, -d / 2) },
                triangles = new[] { 0, 1, 2, 0, 2, 3 },
            };
            mesh.RecalculateBounds();
            var collider = go.AddComponent<MeshCollider>();
            // The collider uses the mesh directly as its shape.
            collider.sharedMesh = mesh;
            return collider;
        }

        // Four outline markers of a w x d rectangle centred at (x, z), in order around the edge.
        public static void Outline(Transform floor, string name, float x, float z, float w, float d)
        {
            var outline = Build.Go(name, floor);
            // The sign pairs trace the corners (-, -), (-, +), (+, +), (+, -), so a 10 x 6 outline
            // gives P0 (-5, -3) through P3 (5, -3).
            float[] sx = { -1f, -1f, 1f, 1f }, sz = { -1f, 1f, 1f, -1f };
            for (int i = 0; i < 4; i++) Build.Go("P" + i, outline.transform).transform.localPosition = new Vector3(x + sx[i] * w / 2, 0f, z + sz[i] * d / 2);
        }

        // The say dialog (the scene's active one, hidden until a Say) and the heroine as a Fungus character on stage.
        public static Character Dialog()
        {
            var canvas = Canvas("SayDialog");
            var portrait = Img("Portrait", canvas.transform);
            // The dialog is made active before its canvas is deactivated.
            SayDialog.ActiveSayDialog = Build.Add<SayDialog>(canvas, ("nameText", Text("Name", canvas.transform)), ("storyText", Text("Story", canvas.transform)));
            canvas.SetActive(false);
            // The character's name text reads ヒロイン, the same as its object name, and the dialog's
            // portrait image is attached to its state.
            var character = Build.Add<Character>(Build.Go("ヒロイン"), ("nameText", "ヒロイン"));
            character.State.portraitImage = portrait;
            return character;
        }

        public static Command Say(GameObject flowchart, Character character, string text) =>
            Build.Add<Say>(flowchart, ("storyText", text), ("character", character));

        public static Block Block(GameObject flowchart, string message, params Command[] commands)
        {
            // The block name and message name are both set to the given string, and its commands
            // keep the order passed in.
            var block = flowchart.AddComponent<Block>();
            block.BlockName = message;
            block.MessageName = message;
            block.CommandList.AddRange(commands);
            return block;
        }

        // A story event: its lines, then the dialog hides and the gallery's entry of the same name unlocks.
        public static void StoryBlock(GameObject flowchart, Character heroine, string name)
        {
            var commands = new List<Command>();
            // The name must match a story in Scenes.Stories, because Find returns null otherwise.
            // Each of the story's lines becomes one Say command, in order.
            foreach (var line in System.Array.Find(Scenes.Stories, s => s.name == name).lines) commands.Add(Say(flowchart, heroine, line));
            commands.Add(Build.Add<HideSayDialogCommand>(flowchart, ("autoProceed", true), ("waitTime", 0.5f)));
            // The gallery entry unlocked is named after the story event itself.
            commands.Add(Build.Add<AddAnimationToCompletedCommand>(flowchart, ("completedAnimationsData", Assets.Get<CompletedAnimationsData>()), ("animationName", name)));
            Block(flowchart, name, commands.ToArray());
        }
    }
}
