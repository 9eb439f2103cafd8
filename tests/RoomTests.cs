/*
 * Drives the Room scene through the host to check walking, doors, the heroine follower, room
 * events, the heroine menu and the event checker. Boot writes JSON saves named after assets into a
 * fresh temp folder before the scene starts, so a test can begin from a chosen saved state. Walk
 * holds an input axis for a number of frames, and Flags builds the EventManager save. Results are
 * read from the scene text Player.Show returns, from found components and from the shared assets.
 */
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class RoomTests
    {
        // A fresh player in Room; saves placed in its data folder first are read back at start, as a second run would.
        private static RoomPlayerMovement Boot(params (string asset, string json)[] saves)
        {
            // A random file name makes the folder unique for each boot.
            var dir = Path.Combine(Path.GetTempPath(), "room-test-" + Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            foreach (var (asset, json) in saves) File.WriteAllText(Path.Combine(dir, asset + ".json"), json);
            Debug.echo = false;
            Player.Boot("Room", dataPath: dir);
            // Two frames let the scene start before the movement component is looked up and
            // returned.
            Player.Frames(2);
            return Object.FindObjectOfType<RoomPlayerMovement>();
        }

        private static void Walk(string axis, float value, int frames)
        {
            // The axis is held while frames - 1 frames run, then set back to 0.
            Player.Do($"axis {axis} {value}");
            Player.Frames(frames - 1);
            Player.Do($"axis {axis} 0");
        }

        /// <summary>
        /// Each name becomes a completed, not waiting, flag; with no names the list is empty. For
        /// example, Flags("w1-s01") gives
        /// {"eventFlags":[{"eventName":"w1-s01","isWaiting":false,"isCompleted":true}]}.
        /// </summary>
        private static string Flags(params string[] completed) =>
            "{\"eventFlags\":[" + string.Join(",", completed.Select(e => $"{{\"eventName\":\"{e}\",\"isWaiting\":false,\"isCompleted\":true}}")) + "]}";

        /// <summary>
        /// Looked up again on every read, so it still finds the player after a scene reload.
        /// </summary>
        private static Transform P => Player.Find("Player").transform;

        [Fact]
        public void PlayerWalksInsideTheOutlineAndTheCameraAndHeroineFollow()
        {
            Boot();
            Walk("Horizontal", 1, 40);
            Assert.InRange(P.position.x, -1.1f, -0.99f); // the table (no-entry outline) stops the player
            Walk("Vertical", 1, 60);
            Assert.InRange(P.position.z, 2.8f, 3f); // the wall (walkable outline) stops the player
            var cam = Camera.main.transform.position;
            // The camera takes the player's x, with a fixed height of 5 and depth of -30.
            Assert.Equal(new Vector3(P.position.x, 5f, -30f), cam);
            Player.Wait(2);
            var heroine = Player.Find("Heroine").transform.position;
            // After two seconds the heroine has left her start at (-3,0,0) and is within 1.75 of
            // the player.
            Assert.NotEqual(new Vector3(-3f, 0f, 0f), heroine);
            Assert.InRange(Vector3.Distance(heroine, P.position), 0f, 1.75f);
        }

        [Fact]
        public void DoorChangesRoomAndTheAmbientCharactersAreDrawnAgain()
        {
            var rpm = Boot();
            var ecm = Object.FindObjectOfType<EventCharacterManager>();
            Walk("Horizontal", -1, 20);
            Player.Do("key E"); // at the entrance the heroine stays home: one character per group is drawn
            Player.Frames(1);
            Assert.Equal(2, ecm.currentSelectedObjects.Count);
            // A long wait is needed so the redraw on the next room change can be timed.
            Player.Wait(60);
            Walk("Vertical", -1, 10);
            Walk("Horizontal", 1, 120);
            Assert.Contains("Prompts/ToBedroom/Text: E: 寝室へ", Player.Show());
            Player.Do("key E");
            // E at the bedroom prompt switches to ground plane 1 with only roomObjects[1] active,
            // and puts both the player and the heroine at (27,0,0).
            Assert.Equal(1, rpm.groundPlaneIndex);
            Assert.Equal(new[] { false, true, false, false, false }, rpm.roomObjects.Select(r => r.activeSelf));
            Assert.Equal(new Vector3(27f, 0f, 0f), P.position);
            Assert.Equal(P.position, Player.Find("Heroine").transform.position);
            // lastRandomTime, read by name, falls between 60 and 70, so the characters were drawn
            // again on the room change after the wait. Both drawn characters are active.
            Assert.InRange((float)Build.Get(ecm, "lastRandomTime"), 60f, 70f);
            Assert.Equal(2, ecm.currentSelectedObjects.Count);
            Assert.All(ecm.currentSelectedObjects, g => Assert.True(g.gameObject.activeSelf));
            Assert.Contains("Rooms/Room1/Label: 寝室", Player.Show());
        }

        [Fact]
        public void EventPlaysInTheEventRoomAndReturnsToTheSavedPlace()
        {
            var rpm = Boot();
            Walk("Vertical", 1, 27);
            Walk("Horizontal", 1, 24);
            // The position before talking is kept to check the return.
            var saved = P.position;
            Assert.Contains("Prompts/TalkPrompt/Text: E: 話しかける", Player.Show());
            Player.Do("key E");
            Player.Wait(2.5f);
            Assert.Equal(2, rpm.groundPlaneIndex);
            // During the event the scene is on plane 2 and the camera's eventFlag is set.
            Assert.True(rpm.cameraControl.eventFlag);
            Assert.Equal(new Vector3(1.2f, 1.2f, 1.2f), Player.Find("SayDialog/Portrait").transform.localScale); // EventCheck ran
            Assert.Contains("SayDialog/Story: おかえりなさい！今日はどんな一日だった？", Player.Show());
            foreach (var key in new[] { "N", "G", "G" }) Player.Do("key " + key);
            Player.Frames(2);
            var picture = Player.Find("Picture").GetComponent<Animator>(); // the N and G keys stay toggled on the event room's picture
            Assert.True(picture.GetBool("isN") && picture.GetBool("isG"));
            // A click ends the event. After five seconds the room is back on plane 0 at the saved
            // position with the fade clear. The talk added 10 affinity, one count to the situation
            // titled おしゃべり, and the Talk animation.
            Player.Do("down");
            Player.Do("up");
            Player.Wait(5);
            Assert.Equal(0, rpm.groundPlaneIndex);
            Assert.False(rpm.cameraControl.eventFlag);
            Assert.Equal(saved, P.position);
            Assert.Equal(0f, rpm.fadeInOut.GetComponent<CanvasGroup>().alpha);
            Assert.Equal(10, Assets.Get<AffinityData>().currentAffinity);
            Assert.Equal(1, Assets.Get<SituationTracker>().situations.Single(s => s.title == "おしゃべり").count);
            Assert.Contains("Talk", Assets.Get<CompletedAnimationsData>().completedAnimations);
        }

        [Fact]
        public void OwnedGoodsChooseTheRoomLayout()
        {
            // Owning goods 4002 at start moves the player to layout room 3 at (87,0,0), and the
            // fade is clear after 2.5 seconds.
            var rpm = Boot(("GoodsInventory", "{\"goodsInventory\":[{\"id\":4002,\"name\":\"ソファ\",\"quantity\":1}]}"));
            Player.Wait(2.5f);
            Assert.Equal(3, rpm.groundPlaneIndex);
            Assert.Equal(new Vector3(87f, 0f, 0f), P.position);
            Assert.Contains("Rooms/Room3/Label: 二号室", Player.Show());
            Assert.Equal(0f, rpm.fadeInOut.GetComponent<CanvasGroup>().alpha);
        }

        [Fact]
        public void HeroineMenuShowsTogglesAffinitySituationsPortraitsAndGoods()
        {
            // Affinity 30 of 100 fills the gauge to 0.3. Saved level 1 shows as Lv2, and the
            // situation titles and counts are each joined with newlines.
            Boot(("EventManager", Flags("w1-s01")), ("AffinityData", "{\"level\":1,\"currentAffinity\":30,\"currentMaxAffinity\":100}"),
                ("SituationTracker", "{\"situations\":[{\"title\":\"おしゃべり\",\"count\":2},{\"title\":\"添い寝\",\"count\":1}]}"));
            Player.Do("click HeroineButton");
            Player.Frames(1);
            var show = Player.Show();
            Assert.Contains("HeroinePage/Level: Lv2", show);
            Assert.Contains("HeroinePage/SituationTitles: おしゃべり\\n添い寝\\n", show);
            Assert.Contains("HeroinePage/SituationCounts: 2回\\n1回\\n", show);
            Assert.Contains("Goods4001/Name: お守り", show);
            Assert.Contains("Goods4001/Quantity: 0", show);
            // With only w1-s01 completed, N shows a lock and G none. Both clicks leave the
            // follower's flags false.
            Assert.Contains("HeroinePage/IsNLock/Text: ロック中", show);
            Assert.DoesNotContain("IsGLock", show);
            Assert.Equal(0.3f, Player.Find("AffinityFill").GetComponent<Image>().fillAmount, 3);
            var follower = Object.FindObjectOfType<CharacterFollower>();
            Player.Do("click IsGButton");
            Player.Do("click IsNButton"); // locked: w1-s02 not completed
            Assert.False(follower.isG);
            Assert.False(follower.isN);
            // Completing w1-s02 removes the N lock by the next frame, and the N toggle then works.
            Assets.Get<EventManager>().AddOrSetEventWaiting("w1-s02");
            Assets.Get<EventManager>().SetEventCompleted("w1-s02", true);
            Player.Frames(1);
            Player.Do("click IsNButton");
            Assert.True(follower.isN);
            Assert.DoesNotContain("IsNLock", Player.Show());
            // Portraits cycle. Next from 1 gives 2, and two Previous clicks from 2 give 3, so
            // going back past the first wraps to the last.
            string Portrait() => Player.Find("HeroinePage/Portrait").GetComponent<Image>().sprite.name;
            Assert.Equal("Heroine1", Portrait());
            Player.Do("click Next");
            Assert.Equal("Heroine2", Portrait());
            Player.Do("click Previous");
            Player.Do("click Previous");
            Assert.Equal("Heroine3", Portrait());
            // Added goods update the shown quantity without reopening the page.
            Assets.Get<GoodsInventory>().AddGoods(4001, 2, Assets.Get<PlayerItemData>());
            Assert.Contains("Goods4001/Quantity: 2", Player.Show());
        }

        [Fact]
        public void StageClearEventPlaysInStoryAndTheRoomShowsItsText()
        {
            Boot(("EventManager", Flags()));
            Object.FindObjectOfType<EventStringChecker>().CheckAndAddEvent("w1-s01"); // as GameOverView does on a stage clear
            // Reloading Room with w1-s01 waiting opens the Story scene instead.
            Player.Do("scene Room");
            Player.Frames(2);
            Assert.Equal("Story", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.Contains("SayDialog/Story: はじめまして。今日からよろしくね。", Player.Show());
            Player.Do("key Return");
            Player.Frames(1);
            Assert.Contains("SayDialog/Story: ここがあなたの部屋？ちょっと散らかってるね。", Player.Show());
            Player.Do("key Return");
            Player.Wait(1);
            // Finishing the story completes the event. Back returns to Room, whose progress text
            // now names episode 1.
            Assert.True(Assets.Get<EventManager>().IsEventCompleted("w1-s01"));
            Player.Do("click Back");
            Player.Wait(1.5f);
            Assert.Equal("Room", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.Contains("Menu/EventProgress/Text: 第1話 はじめての夜", Player.Show());
            Player.Do("scene Gallery");
            Player.Frames(2);
            Assert.Contains("Grid/w1-s01/Label", Player.Show());
            Assert.DoesNotContain("Grid/w1-s01/ロック", Player.Show()); // the story unlocked its gallery entry
        }

[Fact]
        public void ExceptionListEventPlaysInTheRoomAndIsCompletedASecondLater()
        {
            // Logs are collected before booting so the message sent as the scene loads is caught;
            // Single shows it is sent once.
            var logs = Map.Logs();
            Boot(("EventManager", "{\"eventFlags\":[{\"eventName\":\"w2-s01\",\"isWaiting\":true,\"isCompleted\":false}]}"));
            Assert.Single(logs, l => l == "Message sent to Fungus Flowchart: w2-s01"); // sceneLoaded, not Start again
            Assert.Equal("Room", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.Contains("SayDialog/Story: ステージクリアおめでとう！ささやかだけどお祝いしよう。", Player.Show());
            Assert.True(Assets.Get<EventManager>().IsEventWaiting("w2-s01"));
            // The event stays waiting for a second and is then completed.
            Player.Wait(1);
            Assert.True(Assets.Get<EventManager>().IsEventCompleted("w2-s01"));
            Assert.Contains("Menu/EventProgress/Text: 第3話 小さなお祝い", Player.Show());
        }

        [Fact]
        public void CheckerAcceptsOnlyKnownEventsAndACompletedEventStaysCompleted()
        {
            Boot(("EventManager", Flags("w1-s01")));
            var checker = Object.FindObjectOfType<EventStringChecker>();
            var events = Assets.Get<EventManager>();
            // Unknown names and numbers add no flags. The completed w1-s01 is not set waiting
            // again, while the number 1 sets w1-s02 waiting.
            checker.CheckAndAddEvent("w9-s99");
            checker.CheckAndAddEvent(7);
            Assert.Single(events.eventFlags);
            checker.CheckAndAddEvent("w1-s01");
            Assert.False(events.IsEventWaiting("w1-s01"));
            checker.CheckAndAddEvent(1);
            Assert.True(events.IsEventWaiting("w1-s02"));
        }

        [Theory]
        [InlineData(0, true)]
        [InlineData(1, false)]
        public void WhileTheHeroineIsAwayAnEventNeedsItsCharacterDrawn(int drawn, bool starts)
        {
            var rpm = Boot();
            Walk("Horizontal", -1, 20);
            int seed = 0;
            // Tries seeds from 1 up until the first Random.Range(0,2) equals drawn. It then
            // re-seeds with that seed so the draw at the entrance gives that value.
            do Random.InitState(++seed); while (Random.Range(0, 2) != drawn);
            Random.InitState(seed);
            Player.Do("key E");
            Player.Frames(1);
            Walk("Vertical", 1, 27);
            Walk("Horizontal", 1, 45);
            // Draw 0 shows the talk prompt, and E starts the event on plane 2. With 1 the prompt
            // is absent and the room stays on plane 0.
            Assert.Equal(starts, Player.Show().Contains("TalkPrompt"));
            Player.Do("key E");
            Player.Wait(2.5f);
            Assert.Equal(starts ? 2 : 0, rpm.groundPlaneIndex);
        }

        [Fact]
        public void BedRefillsHpAndTheEventReturnsToTheLayoutRoom()
        {
            var rpm = Boot(("GoodsInventory", "{\"goodsInventory\":[{\"id\":4002,\"name\":\"ソファ\",\"quantity\":1}]}"),
                ("PlayerStatusData", "{\"maxhp\":30,\"_hp\":5}"));
            Player.Wait(2.5f);
            Walk("Vertical", 1, 27);
            Walk("Horizontal", 1, 72);
            Player.Do("key E");
            Player.Wait(2.5f);
            Assert.Equal(2, rpm.groundPlaneIndex);
            // HP 5 of 30 is unchanged during the event. On its end the room returns to layout room
            // 3, not room 0, HP is refilled to 30, and the situation titled 添い寝 is counted once.
            Assert.Equal(5, Assets.Get<PlayerStatusData>().hp);
            Player.Do("down");
            Player.Do("up");
            Player.Wait(5);
            Assert.Equal(3, rpm.groundPlaneIndex);
            Assert.Equal(30, Assets.Get<PlayerStatusData>().hp);
            Assert.Equal(1, Assets.Get<SituationTracker>().situations.Single(s => s.title == "添い寝").count);
        }

        [Fact]
        public void HeroineStopsAtHerStopDistanceWhenThePlayerStops()
        {
            Boot();
            Walk("Horizontal", -1, 30); // to the wall; the heroine stays behind and then follows
            Player.Wait(1.5f);
            // The follower stops between 1.4 and 1.5 from the player.
            Assert.InRange(Vector3.Distance(Player.Find("Heroine").transform.position, P.position), 1.4f, 1.5f);
        }

        [Fact]
        public void ADoorWithoutAPromptCanvasStillLetsTheCameraFollow()
        {
            var rpm = Boot();
            // With the first door's prompt canvas removed, walking past that door must still let
            // the camera match the player's x.
            rpm.colliderInfos[0].canvas = null;
            Walk("Horizontal", -1, 10);
            Assert.Equal(P.position.x, Camera.main.transform.position.x);
        }
    }
}
