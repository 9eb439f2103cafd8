/*
 * Drives the Typing scene through the Player helper and checks what its UI text, assets and active
 * scene show after keys, clicks and waited game time. Each test boots a fresh player, then
 * alternates Player.Do commands with waits or single frames so the views redraw before TMP_Text
 * values are read. Romaji splits the rich-text romaji line into its typed part and the part still
 * to type, and Type, TypeRest, Finish and WrongKey build on it, so a test can complete a text or
 * force a miss without knowing which text was drawn. Several tests change asset fields and then
 * reload the scene so the change takes effect. Exceptions logged anywhere are gathered through one
 * static log hook, and many tests assert none were logged.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Host;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class TypingTests
    {
        /// <summary>
        /// Static so that the single hook added by the static constructor fills it for every test;
        /// Boot clears it, so each test sees only its own exceptions.
        /// </summary>
        private static readonly List<string> exceptions = new List<string>();

        /// <summary>
        /// Added once, when the type is first used; only LogType.Exception entries are kept, each
        /// with its stack trace appended.
        /// </summary>
        static TypingTests() => Application.logMessageReceived += (text, stack, type) => { if (type == LogType.Exception) exceptions.Add(text + stack); };

        // A fresh player in the Typing scene; a level other than the asset's reloads the scene with it.
        private static void Boot(Enums.DifficultyLevel? level = null, string os = "Windows", string dataPath = null)
        {
            Debug.echo = false;
            // Without this, an exception from an earlier test would fail the next test's
            // Assert.Empty(exceptions).
            exceptions.Clear();
            // A new random temp folder per boot keeps saved data from leaking between tests,
            // unless a test passes its own folder, as the saved-map test does.
            Player.Boot("Typing", os, dataPath ?? Path.Combine(Path.GetTempPath(), "typing-" + Path.GetRandomFileName()));
            // The selected difficulty is only read when the scene loads, so it is set first and
            // the scene is loaded again afterwards.
            if (level == null) return;
            Assets.Get<DifficultyData>().selectedDifficulty = level.Value;
            Player.Do("scene Typing");
        }

        /// <summary>
        /// Returns the raw string with its rich-text tags, which is why assertions compare against
        /// strings such as "&lt;size=48&gt;".
        /// </summary>
        private static string Text(string path) => Player.Find(path).GetComponent<TMP_Text>().text;

        /// <summary>
        /// GameObject.Find returns only active objects, so a missing object and an inactive one
        /// both give false.
        /// </summary>
        private static bool Active(string path) => GameObject.Find(path) != null && GameObject.Find(path).activeInHierarchy;

        // The shown romaji: what is typed already, and the rest from the cursor on.
        private static (string typed, string rest) Romaji()
        {
            // Group 1 is the typed part; the optional tail holds the one cursor character (group
            // 2) and the untyped remainder (group 3). Once a text is fully typed the tail is
            // absent, so groups 2 and 3 are empty and rest is "". For example, Typed "ka", Current
            // "t", Untyped "ana" gives ("ka", "tana").
            var m = Regex.Match(Text("Canvas/Typing/Romaji"), "<font=\"Typed\">(.*?)</font>(?:<font=\"Current\">(.)</font><font=\"Untyped\">(.*?)</font>)?");
            // The cursor character is included, so rest[0] is always the next expected key.
            return (m.Groups[1].Value, m.Groups[2].Value + m.Groups[3].Value);
        }

        // Types the keys, then lets the views redraw (they apply changes in Update).
        private static void Type(object keys) { Player.Do("type " + keys); Player.Frames(1); }

        internal static void TypeRest() => Type(Romaji().rest);

        // Types the rest of the text; the next text shown is never the one now typed.
        private static void Finish()
        {
            TypeRest();
            Assert.NotEqual(Text("Canvas/Typing/Title"), Text("Canvas/Typing/NextTitle"));
        }

        /// <summary>
        /// Any key other than the expected one counts as a miss. It needs a text in progress,
        /// because rest[0] fails when rest is empty.
        /// </summary>
        private static char WrongKey() => Romaji().rest[0] == 'q' ? 'x' : 'q';

        /// <summary>
        /// This is a different inventory from Assets.Get&lt;PlayerInventory&gt;(): the tests expect
        /// chest loot in this one and stage drops in the other.
        /// </summary>
        private static PlayerInventory MapInventory => (PlayerInventory)Scenes.Asset("MapInventory");

        // A one-hit shield card is active when the battle starts.
        private static void BootWithAShieldCard()
        {
            Boot();
            // The effect is built in memory and swapped into CardData before the reload, so it is
            // already active when the battle starts; a Value of 1 is shown as a shield count of 1.
            var shield = ScriptableObject.CreateInstance<CardEffect>();
            shield.EffectType = CardEffectType.NullifyDamage;
            shield.Value = 1;
            Assets.Get<CardData>().SwapCardEffect(shield);
            Player.Do("scene Typing");
            // 3.2 s is the countdown length used throughout: the title is still empty at 2 s and
            // is shown by 3.2 s.
            Player.Wait(3.2f);
        }

        [Fact]
        public void CountdownEndsAndTheFirstTextShows()
        {
            Boot();
            Player.Wait(2f);
            Assert.Equal("", Text("Canvas/Typing/Title"));

            Player.Wait(1.2f);
            Assert.NotEqual("", Text("Canvas/Typing/Title"));
            Assert.Equal("", Romaji().typed);
            Assert.NotEqual("", Romaji().rest);
            Assert.NotEqual("", Text("Canvas/Typing/NextTitle"));
            Assert.NotEqual(Text("Canvas/Typing/Title"), Text("Canvas/Typing/NextTitle"));
            // A 20 s limit shown as whole seconds (19 or 20) followed by two fraction digits.
            Assert.Matches(@"^<size=48>(19|20)</size>\.<size=24>\d\d</size>S$", Text("Canvas/Typing/Timer/TimerText"));
            Assert.Equal("HP: 20/20", Text("Canvas/Enemy/EnemyHp"));
            Assert.Equal("F：1/2", Text("Canvas/Enemy/Floor"));
            Assert.Equal("Lv: 1\nHP: 100/100", Text("Canvas/Player/Status"));
        }

        [Fact]
        public void TypingMovesTheCursorAndAWrongKeyCountsAMiss()
        {
            Boot();
            Player.Wait(3.2f);
            var (_, rest) = Romaji();

            // A correct key moves one character from rest into typed.
            Type(rest[0]);
            Assert.Equal((rest.Substring(0, 1), rest.Substring(1)), Romaji());

            // A wrong key leaves the cursor where it is and raises the miss count toward its limit
            // of 5.
            Type(WrongKey());
            Assert.Equal((rest.Substring(0, 1), rest.Substring(1)), Romaji());
            Assert.Equal("Miss：<size=200%>1/5</size>", Text("Canvas/Typing/MissText"));
        }

        [Fact]
        public void FinishingTextsBeatsEachFloorAndTheBossClearsTheStage()
        {
            Boot(Enums.DifficultyLevel.W1_102);
            Player.Wait(3.2f);
            var next = Text("Canvas/Typing/NextTitle");
            // Lets time pass before the text is completed, so the speed line has elapsed time to
            // divide by; the next assertion checks that it does not read 0.00.
            Player.Wait(0.5f);
            Finish();
            // Each finished text deals 10 damage here: 30 becomes 20.
            Assert.Equal("HP: 20/30", Text("Canvas/Enemy/EnemyHp"));
            Assert.Matches(@"^タイピング速度：\d+\.\d\d keys/sec$", Text("Canvas/Typing/SpeedText"));
            Assert.DoesNotContain("：0.00", Text("Canvas/Typing/SpeedText"));
            Assert.Equal(next, Text("Canvas/Typing/Title"));

            Finish();
            Finish();
            // Three texts take down the 30 HP enemy, which is worth 8 XP out of 10.
            Assert.Equal("XP: 8/10", Text("Canvas/Player/Exp"));
            Player.Wait(4f);
            Assert.Equal("F：2/3", Text("Canvas/Enemy/Floor"));
            Assert.Equal("HP: 30/30", Text("Canvas/Enemy/EnemyHp"));

            // A second 8 XP gives 16 of 10, which levels up to Lv 2 (maximum HP 120) with 6 of 20
            // carried over.
            for (int i = 0; i < 3; i++) Finish();
            Assert.Equal("Lv: 2\nHP: 120/120", Text("Canvas/Player/Status"));
            Assert.Equal("XP: 6/20", Text("Canvas/Player/Exp"));
            Player.Wait(6f);
            Assert.Equal("F：3/3", Text("Canvas/Enemy/Floor"));
            Assert.NotNull(GameObject.Find("Boss(Clone)"));

            for (int i = 0; i < 3; i++) Finish();
            Player.Wait(10f);
            Assert.Matches(@"^Time: <size=150%>\d+\.\d\d</size>秒$", Text("Canvas/Result/TimeText"));
            Assert.Matches(@"^Speed: <size=150%>\d+\.\d\d</size> keys/sec$", Text("Canvas/Result/SpeedAverageText"));
            // The score equals the nine texts finished in total (1 + 2 + 3 + 3).
            Assert.Equal("Score: <size=150%>9</size>", Text("Canvas/Result/ScoreText"));
            Assert.Equal("Miss: <size=150%>0</size>", Text("Canvas/Result/MissCountText"));
            Assert.Equal("ステージクリア", Text("Canvas/Result/BackButton/Label"));
            var progress = Assets.Get<WorldProgressData>().worlds[0].stages;
            Assert.True(progress[0].isCompleted);
            Assert.True(progress[1].isUnlocked);
            Assert.Empty(MapInventory.inventory);
            Assert.Equal(3, Assets.Get<PlayerInventory>().inventory[0].quantity);
            Assert.Equal("薬草 x3", Text("Canvas/Drops/ItemDrop(Clone)/ItemText"));
            Assert.Empty(exceptions);
        }

        [Fact]
        public void TimeOutAndMissLimitCostTheEnemysAttackUntilGameOver()
        {
            Boot();
            Player.Wait(3.2f);
            var title = Text("Canvas/Typing/Title");
            // The 20 s limit runs out: the enemy attacks for 30 and a new text is drawn.
            Player.Wait(20f);
            Assert.Equal("Lv: 1\nHP: 70/100", Text("Canvas/Player/Status"));
            Assert.NotEqual(title, Text("Canvas/Typing/Title"));

            // The fifth miss reaches the limit, which triggers another 30-point attack and resets
            // the counter to 0/5.
            for (int i = 0; i < 5; i++) Type(WrongKey());
            Assert.Equal("Lv: 1\nHP: 40/100", Text("Canvas/Player/Status"));
            Assert.Equal("Miss：<size=200%>0/5</size>", Text("Canvas/Typing/MissText"));

            // Two more attacks: 40 drops to 10, and then to 0 instead of going below zero.
            for (int i = 0; i < 10; i++) Type(WrongKey());
            Assert.Equal("Lv: 1\nHP: 0/100", Text("Canvas/Player/Status"));
            Player.Wait(3.5f);
            Assert.Equal("タイトルに戻る", Text("Canvas/Result/BackButton/Label"));
            // After a game over only the back-to-title button is offered.
            Assert.False(Active("Canvas/Result/RetryButton"));
            Assert.Equal(1, Assets.Get<ScoreRecordData>().totalGameOverCount);
            Player.Do("click BackButton");
            Player.Wait(1.2f);
            Assert.Equal("Title", SceneManager.GetActiveScene().name);
            Assert.Empty(exceptions);
        }

        [Fact]
        public void TheChestOpensWhenTypedInTimeAndFailsWhenTimeRunsOut()
        {
            Boot(Enums.DifficultyLevel.T_1);
            Player.Wait(3.2f);
            // On a treasure level the enemy HP slot reads "Treasure" in place of a value.
            Assert.Equal("Treasure", Text("Canvas/Enemy/EnemyHp"));
            Assert.NotNull(GameObject.Find("Treasure(Clone)"));
            TypeRest();
            Assert.Equal("開錠成功", Text("Canvas/TextBox(Clone)/Text"));
            Assert.NotNull(GameObject.Find("OpenTreasure(Clone)"));
            Player.Wait(9f);
            Assert.True(Active("Canvas/Result/RetryButton"));
            Assert.Equal(1, Assets.Get<ScoreRecordData>().treasureTile);
            Assert.Equal(1, MapInventory.inventory[0].quantity);

            // The treasure difficulty is still selected, so reloading plays the chest again; the
            // wait covers the countdown plus the 15 s allowed for the chest.
            Player.Do("scene Typing");
            Player.Wait(3.2f + 15f);
            Assert.Equal("開錠失敗", Text("Canvas/TextBox(Clone)/Text"));
            Assert.Null(GameObject.Find("Treasure(Clone)"));
            Assert.Null(GameObject.Find("OpenTreasure(Clone)"));
            Player.Wait(9f);
            Assert.True(Active("Canvas/Result/RetryButton"));
            // Still 1: a failed chest does not add to the count.
            Assert.Equal(1, Assets.Get<ScoreRecordData>().treasureTile);
            Assert.Empty(exceptions);
        }

        [Fact]
        public void SkipDrawsANewTextAndHealAddsTenUpToTheMaximum()
        {
            Boot();
            Player.Wait(3.2f + 5f);
            var next = Text("Canvas/Typing/NextTitle");
            Player.Do("click SkipButton");
            Player.Frames(1);
            Assert.Equal(next, Text("Canvas/Typing/Title"));
            // Skipping restarts the 20 s timer, so after one frame it reads 19.9.
            Assert.StartsWith("<size=48>19</size>.<size=24>9", Text("Canvas/Typing/Timer/TimerText"));

            for (int i = 0; i < 5; i++) Type(WrongKey());
            // Five misses cause one attack: 100 becomes 70.
            Assert.Equal("Lv: 1\nHP: 70/100", Text("Canvas/Player/Status"));
            Player.Do("click HealButton");
            Assert.Equal("Lv: 1\nHP: 80/100", Text("Canvas/Player/Status"));
            Player.Do("click HealButton");
            Player.Do("click HealButton");
            Player.Do("click HealButton");
            // Each heal adds 10, capped at the maximum: 80, 90, 100, then still 100.
            Assert.Equal("Lv: 1\nHP: 100/100", Text("Canvas/Player/Status"));
        }

        // Clears a one-floor stage of the level: its enemy falls to one text.
        private static void ClearOneFloor(Enums.DifficultyLevel level)
        {
            Boot(level);
            // The enemy row is changed before the reload: one floor and 10 HP, so a single
            // finished text, which deals 10 damage, clears the stage.
            var row = Assets.Get<ActorData>().enemy.Find(e => e.id == level);
            row.stagefloor = 1;
            row.hp = 10;
            Player.Do("scene Typing");
            Player.Wait(3.2f);
            TypeRest();
        }

        [Fact]
        public void RetryLoadsTheMapAndBackLoadsTheWorldThroughTheFade()
        {
            ClearOneFloor(Enums.DifficultyLevel.W1_101);
            Player.Wait(8f);
            Assert.False(Active("Canvas/Result/BackButton"));
            Player.Do("click RetryButton");
            // The fade is still running at 0.5 s; by 1.2 s the map scene is active.
            Player.Wait(0.5f);
            Assert.Equal("Typing", SceneManager.GetActiveScene().name);
            Player.Wait(0.7f);
            Assert.Equal("Nanido", SceneManager.GetActiveScene().name);

            ClearOneFloor(Enums.DifficultyLevel.W1_102);
            Player.Wait(10f);
            // On this stage the result offers only the stage-clear button, and it leads to the
            // world scene.
            Assert.False(Active("Canvas/Result/RetryButton"));
            Assert.Equal("ステージクリア", Text("Canvas/Result/BackButton/Label"));
            Player.Do("click BackButton");
            Player.Wait(1.2f);
            Assert.Equal("Open", SceneManager.GetActiveScene().name);
            Assert.Empty(exceptions);
        }

        [Fact]
        public void OnlyWindowsAndMacStartTheTyping()
        {
            // On any other OS the countdown ends but no text or timer appears, keys do nothing,
            // and no timeout attack comes even after 25 s.
            Boot(os: "Linux");
            Player.Wait(3.2f);
            Type("a");
            Player.Wait(25f);
            Assert.Equal("", Text("Canvas/Typing/Title"));
            Assert.Equal("", Text("Canvas/Typing/Timer/TimerText"));
            Assert.Equal("Lv: 1\nHP: 100/100", Text("Canvas/Player/Status"));
        }

        [Fact]
        public void MissesCountPerTextAndAShieldCardTakesOneAttack()
        {
            BootWithAShieldCard();
            Assert.Equal("1", Text("Canvas/Player/ShieldCount"));
            Assert.True(Active("Canvas/Card/CardIcon"));
            Assert.Equal("1", Text("Canvas/Card/CardValue"));

            for (int i = 0; i < 4; i++) Type(WrongKey());
            // Finishing the text resets the miss counter, so four misses on each of two texts
            // never reach the limit.
            TypeRest();
            Assert.Equal("Miss：<size=200%>0/5</size>", Text("Canvas/Typing/MissText"));
            for (int i = 0; i < 4; i++) Type(WrongKey());
            Assert.Equal("Lv: 1\nHP: 100/100", Text("Canvas/Player/Status"));

            // The fifth miss triggers an attack; the shield absorbs it, and its icon is hidden a
            // second later.
            Type(WrongKey());
            Player.Wait(1f);
            Assert.Equal("Lv: 1\nHP: 100/100", Text("Canvas/Player/Status"));
            Assert.False(Active("Canvas/Player/ShieldIcon"));
            // With the shield used up, the next five misses cost 30 HP.
            for (int i = 0; i < 5; i++) Type(WrongKey());
            Assert.Equal("Lv: 1\nHP: 70/100", Text("Canvas/Player/Status"));
        }

        [Fact]
        public void ASavedMapDoesNotBreakTheBattleAndGameOverResetsIt()
        {
            var dir = Path.Combine(Path.GetTempPath(), "typing-" + Path.GetRandomFileName());
            var file = Path.Combine(dir, "SavedMaps", "ProgressData.json");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            // A minimal saved map with one tile is written under SavedMaps before boot, so the
            // battle loads with a map save present.
            File.WriteAllText(file, "{\"mapWidth\":1,\"mapHeight\":1,\"tileSize\":1,\"displayScale\":1,\"yScale\":1,\"hexTileDataList\":[{\"size\":1,\"displayScale\":1}]}");
            Boot(dataPath: dir);
            // HP 30 means the first 30-point attack ends the game.
            Assets.Get<PlayerStatusData>().hp = 30;
            Player.Do("scene Typing");
            Player.Wait(3.2f);
            Assert.NotEqual("", Romaji().rest);
            Assert.Empty(Object.FindObjectsOfType<HexEditor.HexTile>()); // no map is built here

            for (int i = 0; i < 5; i++) Type(WrongKey());
            Player.Wait(3.5f);
            Player.Do("click BackButton");
            // Leaving after the game over should leave the saved map with no tiles.
            Assert.Empty(JsonUtility.FromJson<HexEditor.HexTileManagerData>(File.ReadAllText(file)).hexTileDataList);
            Assert.Empty(exceptions);
        }

        [Fact]
        public void SkippingTheResultCountStillSavesTheAverageSpeed()
        {
            ClearOneFloor(Enums.DifficultyLevel.W1_101);
            // 4.5 s after the clear, the result count is still running; "down" skips it, and the
            // final miss count and one saved speed entry must still appear.
            Player.Wait(4.5f);
            Player.Do("down");
            Assert.Equal("Miss: <size=150%>0</size>", Text("Canvas/Result/MissCountText"));
            Assert.Single(Assets.Get<ScoreRecordData>().typingSpeeds);
        }

        [Fact]
        public void AShieldBrokenOnOneFloorShowsAgainOnTheNext()
        {
            BootWithAShieldCard();
            for (int i = 0; i < 5; i++) Type(WrongKey());
            // Two texts take down the first 20 HP enemy, 10 damage each.
            Finish();
            Finish();
            Player.Wait(5f);
            Assert.Equal("F：2/2", Text("Canvas/Enemy/Floor"));
            Assert.True(Active("Canvas/Player/ShieldIcon"));
            // On the next floor the shield icon is active again and fully opaque.
            Assert.Equal(1f, Player.Find("Canvas/Player/ShieldIcon").GetComponent<CanvasGroup>().alpha);
        }
    }
}
