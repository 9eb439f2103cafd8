// The typing battle scene: GameLifetimeScope with its assets, the views it registers, their prefabs, fades and result screen.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Views;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// Builds the typing battle scene. GameStarter, the camera and the spawn points come first,
        /// then the canvas with three fading view groups, the debug buttons, the backdrop, the
        /// cut-in and drop views, and the result screen. The GameLifetimeScope object is created
        /// early, but its component is added last, after every view, gauge and manager it is handed
        /// already exists.
        /// </summary>
        static void BuildTyping()
        {
            // The difficulty data goes to GameStarter, CardEffectIconView and the scope. The item
            // data goes to the debug adder, the inventory manager and the scope.
            var difficulty = Assets.Get<DifficultyData>();
            var scoreRecord = Assets.Get<ScoreRecordData>();
            var itemData = Assets.Get<PlayerItemData>();
            var scope = Build.Go("GameLifetimeScope");
            // The countdown starts first: it sets the battle back to floor 1 before the enemy view draws the floor.
            Build.Add<GameStarter>(Build.Go("GameStarter"), ("duration", 1f), ("difficultyData", difficulty));

            // Camera, the enemy spawn points and the enemy, boss, chest and effect prefabs.
            Build.Add<Camera>(Build.Go("Main Camera")).tag = "MainCamera";
            var spawn = Build.Go("SpawnPoint").transform;
            spawn.position = new Vector3(0, 0, 5);
            var tspawn = Build.Go("TSpawnPoint").transform;
            // The treasure spawn point is one unit below the enemy spawn, at the same depth of 5.
            tspawn.position = new Vector3(0, -1, 5);
            // Particle prefabs get a non-looping 0.5-second system. These are the hit,
            // boss-defeated and defeated effects.
            GameObject Prefab(string name, bool particle = false)
            {
                var p = GameObject.CreatePrefab(name);
                if (particle) { var ps = p.AddComponent<ParticleSystem>().main; ps.loop = false; ps.duration = 0.5f; }
                return p;
            }

            // The screen: a Canvas the size of the screen, and the EventSystem for clicks.
            var canvas = Build.Canvas("Canvas");
            Build.Add<EventSystem>(Build.Go("EventSystem"));

            // Views fade as groups (GameOverView.viewObjects).
            var groups = new List<CanvasGroup>();
            // Each group's CanvasGroup is collected into groups, which is later handed to the
            // result view as viewObjects. Only Typing, Player and Enemy are added to it, so that
            // array has three entries.
            Transform Group(string name) { var g = Build.Ui(name, canvas); groups.Add(Build.Add<CanvasGroup>(g)); return g.transform; }
            var typing = Group("Typing");
            var player = Group("Player");
            var enemy = Group("Enemy");

            // Typing text, next text, speed, misses and timer.
            var title = Text("Title", typing);
            var romaji = Text("Romaji", typing);
            Build.Add<TypingTextView>(typing.gameObject, ("textMeshProTitle", title), ("textMeshProCharacters", romaji));
            Build.Add<NextTypingTextView>(Build.Ui("Next", typing), ("textMeshProTitle", Text("NextTitle", typing)));
            var gameOver = Build.Ui("Result", canvas);
            // The result view is added here with no fields set, because TypingSpeedView needs a
            // reference to it. Its fields are filled by the loop near the end, once the panels and
            // buttons exist.
            var gameOverView = gameOver.AddComponent<GameOverView>();
            Build.Add<TypingSpeedView>(Build.Ui("Speed", typing), ("textMeshPro", Text("SpeedText", typing)), ("gameOverView", gameOverView));
            Build.Add<TypingErrorCountView>(Build.Ui("Miss", typing), ("textMeshPro", Text("MissText", typing)));
            var timer = Build.Ui("Timer", typing);
            Build.Add<TimerView>(timer, ("timerSlider", Build.Add<Slider>(Build.Ui("Slider", timer.transform))), ("timerText", Text("TimerText", timer.transform)));

            // Player status with HP (carrying the shield icon, so it is the GaugeController found first) and XP gauges.
            var shield = Build.Ui("ShieldIcon", player);
            Build.Add<Image>(shield);
            // The shield icon and count reach the HP gauge through Gauge's extra pairs. This gauge
            // is also the one handed to the scope as gaugeController.
            var hpGauge = Gauge("HpGauge", player, ("_shieldIcon", shield), ("_shieldCountText", Text("ShieldCount", player)));
            var xpGauge = Gauge("XpGauge", player);
            Build.Add<PlayerStatusView>(player.gameObject, ("textMeshPro", Text("Status", player)), ("expText", Text("Exp", player)),
                ("hpGaugeController", hpGauge), ("xpGaugeController", xpGauge));

            // Enemy HP and floor, and the enemy objects.
            Build.Add<EnemyStatusView>(enemy.gameObject, ("enemyStatusText", Text("EnemyHp", enemy)),
                ("hpGaugeController", Gauge("EnemyGauge", enemy)), ("floorText", Text("Floor", enemy)));
            // The hit, boss-defeated and defeated prefabs are the one-shot particle ones. Enemies
            // and bosses use SpawnPoint, and the chests use TSpawnPoint.
            Build.Add<EnemyView>(Build.Go("EnemyView"), ("enemyPrefab", Prefab("Enemy")), ("bossPrefab", Prefab("Boss")),
                ("hitPrefab", Prefab("Hit", true)), ("bossdefeatedPrefab", Prefab("BossDefeated", true)), ("defeatedPrefab", Prefab("Defeated", true)),
                ("treasurePrefab", Prefab("Treasure")), ("openTreasurePrefab", Prefab("OpenTreasure")), ("spawnPoint", spawn), ("TspawnPoint", tspawn));

            // Active card text and icon.
            var card = Build.Ui("Card", canvas).transform;
            Build.Add<CardEffectView>(card.gameObject, ("cardEffectText", Text("CardText", card)));
            var icon = Build.Ui("CardIcon", card);
            // The icon view is kept in a variable because the scope receives it as
            // cardEffectIconView.
            var iconView = Build.Add<CardEffectIconView>(icon, ("iconImage", Build.Add<Image>(icon)), ("valueText", Text("CardValue", card)), ("difficultyData", difficulty));

            // The skip button (OnClick -> UpdateTextButton.UpdateText) and the heal button.
            var skip = Btn("SkipButton", canvas, "スキップ");
            // The click listener is wired in code, so UpdateText runs on every press of the skip
            // button.
            skip.onClick.AddListener(Build.Add<UpdateTextButton>(skip.gameObject).UpdateText);
            var heal = Btn("HealButton", canvas, "回復");
            Build.Add<TestHeal>(heal.gameObject, ("healButton", heal));

            // Debug: grant item 2, or a random item of the stage's level, to the inventory.
            var add = Btn("AddItemButton", canvas, "アイテム");
            var random = Btn("AddRandomItemButton", canvas, "ランダム");
            // The by-id button adds one of item 2. The random button draws from the stage level
            // W1_101.
            Build.Add<ItemTestAdder>(add.gameObject, ("playerInventory", Assets.Get<PlayerInventory>()), ("playerItemData", itemData), ("itemAppearData", Assets.Get<ItemAppearData>()),
                ("itemIdToAdd", 2), ("quantityToAdd", 1), ("stageNumberToAdd", Enums.DifficultyLevel.W1_101), ("addItemByIdButton", add), ("addRandomItemByStageButton", random));

            // The backdrop: a row of buildings each side of the ground, scrolling toward the camera.
            var ground = Build.Go("Ground");
            ground.transform.position = new Vector3(0, -1, 20);
            // The ground sits at depth 20 and is stretched four times along z. Its transform is
            // the plane that BuildingSpawner receives.
            ground.transform.localScale = new Vector3(1, 1, 4);
            Build.Add<BuildingSpawner>(Build.Go("BuildingSpawner"), ("buildingPrefab", Prefab("Building")), ("plane", ground.transform));

            // Cut-in bars and text box.
            var bar = Prefab("BlackBar");
            // The bar width is read from Screen.width when the scene is built, and the bar is 200
            // high.
            bar.AddComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, 200);
            bar.AddComponent<Image>();
            var box = Prefab("TextBox");
            box.AddComponent<RectTransform>().sizeDelta = new Vector2(800, 150);
            Text("Text", box.transform);
            // The text box targets (0, 100). It slides in over 0.5 s, stays for 1 s and slides out
            // over 0.5 s.
            Build.Add<CutInView>(Build.Ui("CutIn", canvas), ("blackBarPrefab", bar), ("textBoxPrefab", box), ("canvasTransform", canvas),
                ("textBoxTargetPosition", new Vector2(0, 100)), ("slideInDuration", 0.5f), ("stayDuration", 1f), ("slideOutDuration", 0.5f));

            // Drop rows slide in over the screen next to the bag icon.
            var drop = Prefab("ItemDrop");
            drop.AddComponent<RectTransform>().sizeDelta = new Vector2(400, 50);
            Text("ItemText", drop.transform);
            Build.Add<Image>(Build.Ui("ItemIcon", drop.transform));
            var slide = Build.Ui("Drops", canvas);
            ((RectTransform)slide.transform).sizeDelta = new Vector2(400, 600);
            var bag = Build.Ui("BagIcon", canvas);
            Build.Add<Image>(bag);
            // Like the shop's bag icon, this one starts hidden and is known only to ItemDropView.
            bag.SetActive(false);
            Build.Add<ItemDropView>(slide, ("slideRangePanel", slide.transform), ("itemDropPrefab", drop), ("bagIcon", bag));

            // Result screen: panels, Time/Speed/Score/Miss, retry and back buttons, the fades.
            var retry = Btn("RetryButton", gameOver.transform, "リトライ");
            var back = Btn("BackButton", gameOver.transform, "戻る");
            // Each fade starts with its CanvasGroup alpha at 0, so the overlay is invisible until
            // FadeInOut changes it.
            FadeInOut Fade(string name) { var f = Build.Ui(name, canvas); Build.Add<CanvasGroup>(f).alpha = 0; return Build.Add<FadeInOut>(f); }
            // The checker gets a new list copied from StageEvents.
            var events = Build.Add<EventStringChecker>(Build.Go("EventStringChecker"), ("eventManager", Assets.Get<EventManager>()),
                ("predefinedEventNames", new List<string>(StageEvents)));
            var r = gameOver.transform;
            // The loop sets each field on the result view made earlier. backButtonText is the
            // Label that Btn created under the back button, and fadePanel gets an empty array.
            foreach (var (f, v) in new (string, object)[] {
                ("gameOverPanel", Build.Ui("GameOverPanel", r)), ("nextFloorPanel", Build.Ui("NextFloorPanel", r)), ("resultPanel", Build.Ui("ResultPanel", r)),
                ("retryButton", retry), ("backButton", back), ("backButtonText", back.GetComponentInChildren<TextMeshProUGUI>()),
                ("typingTimeText", Text("TimeText", r)), ("typingSpeedAverageText", Text("SpeedAverageText", r)),
                ("correctCountText", Text("ScoreText", r)), ("missCountText", Text("MissCountText", r)),
                ("fadeInOut", Fade("Fade")), ("overFadeInOut", Fade("OverFade")), ("viewObjects", groups.ToArray()), ("fadePanel", new CanvasGroup[0]),
                ("worldProgressData", Assets.Get<WorldProgressData>()), ("selectedMapData", Assets.Get<SelectedMapData>()),
                ("scoreRecordData", scoreRecord), ("eventStringChecker", events) })
                Build.Set(gameOverView, f, v);

            // Managers the scope hands out and the map's HexTileManager (no map is loaded in this scene).
            var managers = Build.Go("Managers");
            // The inventory, card and drop-table managers all share the one Managers object. The
            // scope receives each of them.
            var inventory = Build.Add<PlayerInventoryManager>(managers, ("playerItemData", itemData),
                ("MapInventory", Scenes.Asset("MapInventory")), ("playerInventory", Assets.Get<PlayerInventory>()));
            // This HexTileManager is given progress, first-map and selected-map data, although no
            // map is loaded here.
            Build.Add<HexEditor.HexTileManager>(Build.Go("HexTileManager"), ("progressData", Assets.Get<HexEditor.HexTileMapData>("ProgressData")),
                ("firstMapIn", Assets.Get<FirstMapIn>()), ("selectedMapData", Assets.Get<SelectedMapData>()));
            Build.Add<KeyDetector>(Build.Go("KeyDetector"));
            Build.Add<GameLifetimeScope>(scope, ("worldListBank", Assets.Get<WorldListBank>()), ("difficultyData", difficulty),
                ("actorData", Assets.Get<ActorData>()), ("playerStatusData", Assets.Get<PlayerStatusData>()),
                ("itemAppearData", Assets.Get<ItemAppearData>()), ("playerItemData", itemData), ("playerInventory", Assets.Get<PlayerInventory>()),
                ("cardManager", Build.Add<CardManager>(managers)), ("cardData", Assets.Get<CardData>()),
                ("dropTableManager", Build.Add<DropTableManager>(managers)), ("gaugeController", hpGauge),
                ("playerInventoryManager", inventory), ("cardEffectIconView", iconView), ("scoreRecordData", scoreRecord));
        }

        /// <summary>
        /// Adds a TextMeshProUGUI on a new UI object under the parent. The Btn and Gauge helpers
        /// below use it.
        /// </summary>
        static TextMeshProUGUI Text(string name, Transform parent) => Build.Add<TextMeshProUGUI>(Build.Ui(name, parent));

        /// <summary>
        /// The Image is added before the Button, and the Label child is created in between. The
        /// back button's text is later found through that Label.
        /// </summary>
        static Button Btn(string name, Transform parent, string label)
        {
            var go = Build.Ui(name, parent);
            Build.Add<Image>(go);
            Text("Label", go.transform).text = label;
            return Build.Add<Button>(go);
        }

        // A gauge: background, grace and front bars 400 wide.
        static GaugeController Gauge(string name, Transform parent, params (string, object)[] extra)
        {
            var go = Build.Ui(name, parent);
            // All three bars are 400 by 20 at the same spot under the gauge, so they are layered.
            GameObject Bar(string n) { var b = Build.Ui(n, go.transform); ((RectTransform)b.transform).sizeDelta = new Vector2(400, 20); Build.Add<Image>(b); return b; }
            var g = Build.Add<GaugeController>(go, ("_backgroundGauge", Bar("Background")), ("_graceGauge", Bar("Grace")), ("_gauge", Bar("Fill")));
            // Extra pairs are applied after the bars are wired. Only the HP gauge passes any, for
            // its shield icon and count.
            foreach (var (f, v) in extra) Build.Set(g, f, v);
            return g;
        }
    }
}
