/*
 * Plays the hex map scene through the host as a player would. Map boots a game into a temp data
 * folder, projects tile positions to screen pixels to point and click, and reads texts and objects
 * back from the scene. The tests assert the tile count, the start tile, the tutorial pages,
 * pathfinding, and the battle, card, heal, treasure, extra and random tiles. They also check the
 * camera and fog, HP recovery, the inventory panel, and progress restored after typing and
 * restarts. Shared state is read and changed through Assets.Get, and every test starts with a
 * fresh boot.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cinemachine;
using Enums;
using HexEditor;
using Host;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    // Driving the hex map scene through the host, as a player would.
    public static class Map
    {
        /// <summary>
        /// Each call makes a new uniquely named folder under the system temp path, so a boot given
        /// no folder starts with no saved files.
        /// </summary>
        public static string NewData() => Directory.CreateTempSubdirectory("nanido").FullName;

        // Boots the map as a new game enters it (first entry, tutorial waiting); with past=true the cut-in and tutorial are run through first.
        public static string Boot(string data = null, bool past = true, bool first = true)
        {
            // A passed folder is reused as it is; tests restart this way with what an earlier boot
            // saved there.
            data ??= NewData();
            Debug.echo = false;
            Player.Boot("Nanido", dataPath: data);
            // The first-entry flag and the waiting MapTutorial event are set before the two frames
            // run, so the scene's startup sees them. With first false the flag is cleared and no
            // tutorial is queued.
            Assets.Get<FirstMapIn>().isFirstMapIn = first;
            if (first) Assets.Get<EventManager>().AddOrSetEventWaiting("MapTutorial");
            Player.Frames(2);
            // Seven seconds covers the cut-in. Next, Next, Close then pages through the tutorial's
            // three pages and closes it.
            if (past && first) { Player.Wait(7); foreach (var b in new[] { "Next", "Next", "Close" }) Player.Do("click " + b); }
            return data;
        }

        /// <summary>
        /// Matches on x and z only, so a tile's height need not be known. First throws if no tile
        /// has those coordinates.
        /// </summary>
        public static HexTile Tile(int x, int z) => UnityEngine.Object.FindObjectsOfType<HexTile>().First(t => t.TileCoordinates.x == x && t.TileCoordinates.z == z);

        public static void Point(int x, int z)
        {
            // The mouse moves to the tile centre's screen position, with the 0 format rounding it
            // to whole pixels. This hover alone is enough to draw the path line.
            var p = Camera.main.WorldToScreenPoint(Tile(x, z).transform.position);
            Player.Do($"mouse {p.x:0} {p.y:0}");
        }

        // Clicks a tile and waits until the player stops.
        public static void Walk(int x, int z, float seconds = 4)
        {
            Point(x, z);
            // Down then up with no frames between them acts as a click on the hovered tile.
            Player.Do("down");
            Player.Do("up");
            Player.Wait(seconds);
        }

        public static PlayerController Controller => UnityEngine.Object.FindObjectOfType<PlayerController>();
        public static TileMover Mover => UnityEngine.Object.FindObjectOfType<TileMover>();
        public static string Text(string path) => Player.Find(path).GetComponent<TMP_Text>().text;
        /// <summary>
        /// Searches the path suffix over active transforms, so a missing object gives false instead
        /// of the exception Player.Find throws.
        /// </summary>
        public static bool Shown(string path) => UnityEngine.Object.FindObjectsOfType<Transform>().Any(t => Engine.PathOf(t.gameObject).EndsWith(path));
        /// <summary>
        /// Returns the tile's own position, which the player's position equals exactly once it
        /// stands on that tile.
        /// </summary>
        public static Vector3 Above(int x, int z) => Tile(x, z).transform.position;

        public static List<string> Logs()
        {
            var logs = new List<string>();
            // Every message logged from this point on is appended to the returned list.
            Application.logMessageReceived += (m, s, t) => logs.Add(m);
            return logs;
        }
    }

    public class NanidoTests
    {
        [Fact]
        public void EnteringBuildsTheMapPutsThePlayerOnStartThenCutInAndTutorialPages()
        {
            // With past false the boot stops before the cut-in, so its text can still be read.
            Map.Boot(past: false);
            Assert.Equal(15, UnityEngine.Object.FindObjectsOfType<HexTile>().Length);
            // The player starts exactly above tile (0,1), and the first stage's map has 15 tiles.
            Assert.Equal(Map.Above(0, 1), GameObject.FindWithTag("Player").transform.position);
            Assert.Equal("攻略開始！", Map.Text("TextBox(Clone)/Text"));
            Player.Wait(7);
            Assert.Equal("1 / 3", Map.Text("PageNumber"));
            // The first page has no Previous button, and Previous from page 2 goes back to 1.
            Assert.False(Map.Shown("Tutorial/Previous"));
            Player.Do("click Next");
            Assert.Equal("2 / 3", Map.Text("PageNumber"));
            Player.Do("click Previous");
            Assert.Equal("1 / 3", Map.Text("PageNumber"));
            Player.Do("click Next");
            Player.Do("click Next");
            Assert.Equal("3 / 3", Map.Text("PageNumber"));
            Player.Do("click Close");
            Assert.False(Map.Shown("Canvas/Tutorial"));
            // Closing the last page completes the MapTutorial event that Boot set waiting.
            Assert.True(Assets.Get<EventManager>().eventFlags.First(e => e.eventName == "MapTutorial").isCompleted);
        }

        [Fact]
        public void StageTwoOneLoadsItsMapItsCardTileDealsAfterATreasureAndItsBossClearsIt()
        {
            var data = Map.NewData();
            // A SelectedMapData.json written before booting chooses the map that loads, here
            // w2-s01 with 9 tiles.
            File.WriteAllText(Path.Combine(data, "SelectedMapData.json"), "{\"selectedMapDataName\":\"w2-s01\"}");
            Map.Boot(data, first: false);
            Assert.Equal(9, UnityEngine.Object.FindObjectsOfType<HexTile>().Length);
            Assets.Get<DifficultyData>().worldDifficulty = WorldDifficulty.NONE; // what choosing the treasure's level leaves
            Map.Walk(1, 2);
            // The card tile at (1,2) offers cards; confirming the choice deals them into the hand.
            Player.Do("click CardEventButton");
            Player.Wait(1);
            Player.Do("click ConfirmMultiCardButton");
            Assert.NotEmpty(UnityEngine.Object.FindObjectOfType<CardHandManager>().handCards);

            // The boss on (2,2) clears the stage and sets its story waiting; its enemy falls to one text here.
            var boss = Assets.Get<ActorData>().enemy.Find(e => e.id == DifficultyLevel.W1_202);
            (boss.stagefloor, boss.hp) = (1, 10);
            Player.Do("click ClickPanel"); // lowers the hand, which covers the tile
            Player.Wait(1);
            Map.Walk(2, 2);
            Player.Do("click BattleEvent4Button");
            // Waits for the typing to be ready, types the rest of the text, then gives the result
            // 10 seconds before the assertions.
            Player.Wait(5.2f);
            TypingTests.TypeRest();
            Player.Wait(10);
            // With zero-based indices, worlds[1].stages[0] is world 2, stage 1, the stage selected
            // above.
            Assert.True(Assets.Get<WorldProgressData>().worlds[1].stages[0].isCompleted);
            Assert.True(Assets.Get<EventManager>().IsEventWaiting("w2-s01"));
        }

        [Fact]
        public void HoverShowsThePathAndAClickWalksTileByTileJumpingUpTheStep()
        {
            Map.Boot();
            var logs = Map.Logs();
            // Hovering alone draws the path. Its points rise above 0.6 because the goal tile is
            // one level up.
            Map.Point(2, 1);
            var line = Player.Find("PathLine(Clone)").GetComponent<LineRenderer>();
            var points = new Vector3[line.positionCount];
            line.GetPositions(points);
            Assert.True(points.Length > 3 && points.Max(p => p.y) > 0.6f, "the path rises in an arc to the higher tile");
            Player.Do("down");
            Player.Do("up");
            // Ten frames after the click the mover is already Moving; four more seconds bring it
            // to the goal.
            Player.Frames(10);
            Assert.Equal(PlayerState.Moving, Map.Mover.playerState);
            Player.Wait(4);
            // The middle value is the level, so the raised tile (2,1) is (2, 1, 1).
            Assert.Equal(new Vector3Int(2, 1, 1), Map.Mover.CurrentTileCoordinates);
            Assert.Equal(Map.Above(2, 1), GameObject.FindWithTag("Player").transform.position);
            Assert.Contains("Jump finished to (2, 1, 1)", logs);
            // The step to (2,1,1) is logged only after the landing is logged, so the walker waits
            // for each jump to finish.
            Assert.True(logs.IndexOf("Step passed: (2, 1, 1)") > logs.IndexOf("Jump finished to (2, 1, 1)"), "the walker waits until the jump lands");
            Assert.Contains("平地: (0, 0, 1) to (1, 0, 0)", logs);
        }

        [Fact]
        public void ABattleTileListsTheStageTitlesAndItsButtonChoosesTheLevelAndLoadsTyping()
        {
            Map.Boot();
            Map.Walk(1, 1);
            // The banner, difficulty and title list come from the battle tile, and the titles come
            // from WorldListBank's w1s1.
            Assert.Equal("戦闘", Map.Text("EventBanner/EventText"));
            Assert.Equal("難度：1", Map.Text("DifficultyText"));
            Assert.Contains(Assets.Get<WorldListBank>().w1s1[0].titles, Map.Text("TitleScroll/Viewport/Content/Titles"));
            Assert.True(Map.Controller.isEventActive);
            // Level 1 loads the Typing scene with W1_101 and World_0101 stored in DifficultyData.
            Player.Do("click BattleEvent1Button");
            Player.Wait(2);
            Assert.Equal("Typing", SceneManager.GetActiveScene().name);
            Assert.Equal(DifficultyLevel.W1_101, Assets.Get<DifficultyData>().selectedDifficulty);
            Assert.Equal(WorldDifficulty.World_0101, Assets.Get<DifficultyData>().worldDifficulty);
        }

        [Fact]
        public void ProgressIsSavedAndComesBackAfterTypingAndAfterARestart()
        {
            var data = Map.Boot();
            Map.Walk(1, 1);
            Player.Do("click BattleEvent1Button");
            Player.Wait(2);
            // Entering a battle writes SavedMaps/ProgressData.json before typing starts.
            Assert.True(File.Exists(Path.Combine(data, "SavedMaps", "ProgressData.json")));
            // Coming back to the map restores the completed tile and puts the player back on it.
            Player.Do("scene Nanido");
            Player.Frames(2);
            Assert.True(Map.Tile(1, 1).isEventCompleted);
            Assert.Equal(Map.Above(1, 1), GameObject.FindWithTag("Player").transform.position);
            Map.Walk(0, 2);
            // A full reboot on the same folder keeps the completed tile and the last tile walked
            // to; untouched tiles stay open.
            Map.Boot(data, first: false);
            Assert.True(Map.Tile(1, 1).isEventCompleted);
            Assert.False(Map.Tile(3, 1).isEventCompleted);
            Assert.Equal(new Vector3Int(0, 0, 2), Map.Mover.CurrentTileCoordinates);
            Assert.Equal(Map.Above(0, 2), GameObject.FindWithTag("Player").transform.position);
        }

        [Fact]
        public void TheCameraZoomsPansFollowsAndFocusesOnEventsAndTheFogIsTheWorldsColour()
        {
            Map.Boot();
            var vcam = UnityEngine.Object.FindObjectOfType<CinemachineVirtualCamera>();
            // Scrolling 10 zooms to an orthographic size of 8, checked to 3 decimals.
            Player.Do("scroll 10");
            Assert.Equal(8f, vcam.m_Lens.OrthographicSize, 3);
            var before = vcam.transform.position;
            // Dragging with button 1 from x 900 to x 700 pans the view by more than one unit.
            Player.Do("mouse 900 500");
            Player.Do("down 1");
            Player.Do("mouse 700 500");
            Player.Do("up 1");
            Player.Wait(2);
            Assert.True(vcam.transform.position.x > before.x + 1, "dragging left moves the view right");
            // Half a second into the walk the player is still moving. After three more seconds the
            // camera has zoomed to 6 and centred on the player within 0.2 in x and z.
            Map.Walk(2, 0, 0.5f);
            Assert.Equal(PlayerState.Moving, Map.Mover.playerState);
            Player.Wait(3);
            Assert.Equal(6f, vcam.m_Lens.OrthographicSize, 1);
            var player = GameObject.FindWithTag("Player").transform.position;
            Assert.True(Mathf.Abs(vcam.transform.position.x - player.x) < 0.2f && Mathf.Abs(vcam.transform.position.z - player.z) < 0.2f);
            // The fog colour follows the world; here it is green.
            Assert.Equal(Color.green, RenderSettings.fogColor);
        }

        [Fact]
        public void TheHpGaugeShowsHpAndOnePointComesBackEachInterval()
        {
            Map.Boot();
            var status = Assets.Get<PlayerStatusData>();
            // HP is set below the maximum so recovery runs; the regex accepts timer texts from
            // 00:00 to 02:59.
            status.hp = 50;
            int hp = status.hp;
            Player.Wait(1.1f);
            Assert.Equal($"HP:{hp} / {status.maxhp}", Map.Text("HPPanel/HPText"));
            Assert.Matches(@"^0[0-2]:\d\d$", Map.Text("RecoveryTimer"));
            // 180 seconds is one recovery interval, so exactly one point returns: 50 becomes 51.
            // Both texts show it, and the recovery panel's text has a space after the colon.
            Player.Wait(180);
            Assert.Equal(hp + 1, status.hp);
            Assert.Equal($"HP:{hp + 1} / {status.maxhp}", Map.Text("HPPanel/HPText"));
            Assert.Equal($"HP: {hp + 1} / {status.maxhp}", Map.Text("RecoveryPanel/HPDisplay"));
        }

        [Fact]
        public void EscapeOpensTheInventoryPanelAndHoldsThePlayerUntilClosed()
        {
            Map.Boot();
            // The added item shows as its name with ×2 once Escape opens the panel.
            Assets.Get<PlayerInventory>().inventory.Add(new PlayerInventory.InventoryItemData { id = 1, name = "ポーション", quantity = 2 });
            Player.Do("key Escape");
            Player.Frames(1);
            Assert.Contains("ポーション ×2", Map.Text("InventoryScroll/Viewport/Content/Titles"));
            // While the panel is open the mover is in EventWait, and a click leaves it on (0,0,1).
            // After closing, the same click walks it to (0,0,2).
            Assert.Equal(PlayerState.EventWait, Map.Mover.playerState);
            Map.Walk(0, 2, 1);
            Assert.Equal(new Vector3Int(0, 0, 1), Map.Mover.CurrentTileCoordinates);
            Player.Do("key Escape");
            Player.Frames(1);
            Assert.False(Map.Shown("Canvas/EscPanel"));
            Map.Walk(0, 2, 1);
            Assert.Equal(new Vector3Int(0, 0, 2), Map.Mover.CurrentTileCoordinates);
        }

        // Rules the jobs rest on.

        [Fact]
        public void UnfinishedEventTilesBlockThePathUnlessTheyAreTheGoal()
        {
            Map.Boot();
            var mover = Map.Mover;
            // The path goes around the unfinished event tile (1,1) but may end on it. Once that
            // tile is completed, the path runs through it in three tiles.
            var around = mover.FindPath(new Vector3Int(0, 0, 1), new Vector3Int(2, 1, 1));
            Assert.DoesNotContain(around, c => c.x == 1 && c.z == 1);
            Assert.Equal(new[] { new Vector3Int(0, 0, 1), new Vector3Int(1, 0, 1) }, mover.FindPath(new Vector3Int(0, 0, 1), new Vector3Int(1, 0, 1)));
            Map.Tile(1, 1).isEventCompleted = true;
            var through = mover.FindPath(new Vector3Int(0, 0, 1), new Vector3Int(2, 1, 1));
            Assert.Contains(through, c => c.x == 1 && c.z == 1);
            Assert.Equal(3, through.Count);
        }

        [Fact]
        public void HealTileHealsWithinMaxAndAFinishedTileStartsNoEventAgain()
        {
            Map.Boot();
            var status = Assets.Get<PlayerStatusData>();
            status.hp = 1;
            Map.Walk(2, 0);
            Assert.Equal("回復", Map.Text("EventBanner/EventText"));
            Player.Do("click HealEventButton");
            // The heal adds at least a fifth of maximum HP, by integer division, and stops at the
            // maximum. With maxhp 100, healing from 1 lands between 21 and 100.
            Assert.InRange(status.hp, 1 + status.maxhp / 5, status.maxhp);
            Assert.False(Map.Controller.isEventActive);
            // Walking off and back onto the finished heal tile starts no event, and the mover ends
            // Idle.
            Map.Walk(1, 0);
            Map.Walk(2, 0);
            Assert.False(Map.Controller.isEventActive);
            Assert.Equal(PlayerState.Idle, Map.Mover.playerState);
        }

        [Fact]
        public void TreasureTileShowsTheTimeLimitAndTheExtraTileJustEnds()
        {
            Map.Boot();
            // The long walk to (4,0) gets seven seconds.
            Map.Walk(4, 0, 7);
            Assert.Equal("エクストラ", Map.Text("EventBanner/EventText"));
            // The extra tile's button only closes the banner and marks the tile completed.
            Player.Do("click ExtraEventButton");
            Assert.False(Map.Shown("Canvas/EventBanner"));
            Assert.True(Map.Tile(4, 0).isEventCompleted);
            Player.Wait(2);
            Map.Walk(3, 2, 5);
            Assert.Equal("宝箱", Map.Text("EventBanner/EventText"));
            // The treasure tile shows a 15-second limit and titles from w1s5.
            Assert.Equal("制限時間：15秒", Map.Text("DifficultyText"));
            Assert.Contains(Assets.Get<WorldListBank>().w1s5[0].titles, Map.Text("TitleScroll/Viewport/Content/Titles"));
        }

        [Fact]
        public void TheRandomTileDrawsItsEventByWeightAndKeepsItAfterARestart()
        {
            var data = Map.Boot();
            // The random tile's event is drawn from RandomHeal and RandomExtra. After a walk and a
            // reboot on the same folder, the same event is still there.
            var picked = Map.Tile(0, 2).eventObject.name;
            Assert.Contains(picked, new[] { "RandomHeal", "RandomExtra" });
            Map.Walk(4, 0, 7);
            Map.Boot(data, first: false);
            Assert.Equal(picked, Map.Tile(0, 2).eventObject.name);
            var list = UnityEngine.Object.FindObjectOfType<EventProbabilityManager>().eventObjectLists[0].eventObjectList;
            // Weights count per entry. With the first at 0 only RandomExtra can be drawn; with
            // both at 0 the draw returns null.
            list[0].probability = 0;
            Assert.Equal("RandomExtra", UnityEngine.Object.FindObjectOfType<EventProbabilityManager>().GetRandomEventObject("Random").name);
            list[1].probability = 0;
            Assert.Null(UnityEngine.Object.FindObjectOfType<EventProbabilityManager>().GetRandomEventObject("Random"));
        }

        [Fact]
        public void HoveringATileRebuildsItsMeshesAndDestroysTheOldOnes()
        {
            Map.Boot();
            var tile = Map.Tile(2, 0);
            // The old mesh references are kept. A destroyed Unity object compares equal to null,
            // and the check relies on that.
            var (mesh, collider) = (tile.GetComponent<MeshFilter>().sharedMesh, tile.GetComponent<MeshCollider>().sharedMesh);
            Map.Point(2, 0);
            Player.Frames(2);
            Assert.True(mesh == null && collider == null, "the replaced meshes are destroyed");
            Assert.True(tile.GetComponent<MeshFilter>().sharedMesh != null && tile.GetComponent<MeshCollider>().sharedMesh != null);
        }

        // 30 minutes since the last quit heal 10 HP on the first entry from the world map, not again on the next.
        [Fact]
        public void OfflineMinutesHealOnceAndNotAgainOnTheNextEntry()
        {
            Map.Boot();
            var status = Assets.Get<PlayerStatusData>();
            status.hp = 50;
            // LastSaveTime is stored as local time text 30 minutes back. Two round trips through
            // the Open scene show the heal applies once: 50 + 10 = 60.
            PlayerPrefs.SetString("LastSaveTime", DateTime.Now.AddMinutes(-30).ToString());
            for (int i = 0; i < 2; i++) { Player.Do("scene Open"); Player.Do("scene Nanido"); Player.Frames(2); }
            Assert.Equal(60, status.hp);
        }

        [Fact]
        public void AFocusOffsetPutsThePlayerAtThatCornerAndTheFogFlagTurnsTheFogOff()
        {
            Map.Boot(first: false);
            UnityEngine.Object.FindObjectOfType<CameraController>().focusOffset = new Vector2(-1f, -1f); // the lower left
            Player.Do("click FocusButton");
            Player.Wait(3);
            var p = Camera.main.WorldToScreenPoint(GameObject.FindWithTag("Player").transform.position);
            // An offset of (-1,-1) puts the player within 20 pixels of the screen's bottom-left
            // corner.
            Assert.True(Mathf.Abs(p.x) < 20f && Mathf.Abs(p.y) < 20f, $"player at {p} on the screen");
            UnityEngine.Object.FindObjectOfType<FogController>().enableFog = false;
            Player.Frames(1);
            // Clearing enableFog turns RenderSettings.fog off on the next frame.
            Assert.False(RenderSettings.fog);
        }
    }
}
