/*
 * Tests that boot the Title, Room, Gallery and Open scenes and check menus, scene changes, sound
 * and the state kept between runs. Most tests get a new GUID-named data directory. The sound, save
 * and reset tests reuse one directory across a quit and a second boot, or seed it before booting,
 * to check what is written to disk. Input goes through Player.Do command strings, run in order by
 * Do. Results are read from Player.Show() path listings, the active scene name, the sound effect
 * play log and shared assets. OpenMenuPanel packs the usual pattern of opening the menu, clicking
 * a button, confirming, and giving each slide 0.6 s to finish.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    // The Title scene, the pause menu, the gallery, sound, scene changes and the state kept between runs.
    public class TitleTests
    {
        private static string NewDir()
        {
            var dir = Path.Combine(Path.GetTempPath(), "title-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        private static void Boot(string scene, string dir = null)
        {
            Debug.echo = false;
            Player.Boot(scene, dataPath: dir ?? NewDir());
        }

        private static string Scene => SceneManager.GetActiveScene().name;

        /// <summary>
        /// True once any sound effect play so far has used a clip with the given name.
        /// </summary>
        private static bool Played(string clip) => AudioManager.Instance.sfxSource.playLog.Any(p => p.clip.name == clip);

        private static void Do(params string[] lines) { foreach (var l in lines) Player.Do(l); }

        private static void OpenMenuPanel(string button) => Do("key Escape", "wait 0.6", "click " + button, "click ConfirmButton", "wait 0.6");

        [Fact]
        public void TitleResetsTheRunAndTheStartButtonFadesIntoOpen()
        {
            var dir = NewDir();
            var progress = Path.Combine(dir, "SavedMaps", "ProgressData.json");
            Directory.CreateDirectory(Path.GetDirectoryName(progress));
            // Seeds the progress save with a non-empty tile list, so the test can show that the
            // Title scene rewrites the file empty.
            File.WriteAllText(progress, "{\"mapWidth\":3,\"hexTileDataList\":[{\"size\":1}]}");
            Boot("Title", dir);
            var status = Assets.Get<PlayerStatusData>();
            // These assets are dirtied after Boot but before any frame runs, so the reset done in
            // the next two frames is what clears them.
            status.lv = 2;
            status.hp = 0;
            Assets.Get<ActorData>().player = new List<ActorData.PlayerData> { new ActorData.PlayerData { lv = 2, maxhp = 30, att = 5, deff = 3, exp = 40, hand = 4 } };
            var map = Assets.Get<PlayerInventory>("MapInventory");
            map.inventory.Add(new PlayerInventory.InventoryItemData { id = 1, name = "薬草", quantity = 2 });
            Assets.Get<HandData>().hand.Add(new HandData.CardEffectData { Name = "攻撃" });
            Assets.Get<FirstMapIn>().isFirstMapIn = false;
            Player.Frames(2);

            Assert.Empty(map.inventory);
            Assert.Empty(Assets.Get<HandData>().hand);
            Assert.True(Assets.Get<FirstMapIn>().isFirstMapIn);
            // After the reset, the status takes maxhp, att, deff, exp and hand from the player
            // entry, with hp at 1.
            Assert.Equal((2, 30, 1, 5, 3, 40, 4), (status.lv, status.maxhp, status.hp, status.att, status.deff, status.exp, status.hand));
            var saved = ScriptableObject.CreateInstance<HexEditor.HexTileMapData>();
            JsonUtility.FromJsonOverwrite(File.ReadAllText(progress), saved);
            Assert.Empty(saved.hexTileDataList);

            Do("click StartButton", "wait 0.5");
            Assert.True(Played("突入"));
            Assert.Equal("Title", Scene);
            // Half a second after Start the sound has played and the fade is partway, with alpha
            // between 0.3 and 0.9. The scene has not yet changed to Open; that happens after a
            // further 0.6 s.
            Assert.InRange(Player.Find("TitleCanvas/Fade").GetComponent<CanvasGroup>().alpha, 0.3f, 0.9f);
            Player.Wait(0.6f);
            Assert.Equal("Open", Scene);
        }

        [Fact]
        public void EscapeOpensThePauseMenuWhoseButtonsAskFirstThenAct()
        {
            Boot("Room");
            Player.Frames(2);
            // Before Escape the menu is not shown; after Escape and its 0.6 s slide, the map
            // button label is listed.
            Assert.DoesNotContain("MainMenu/MapButton", Player.Show());
            Do("key Escape", "wait 0.6");
            Assert.Contains("MainMenu/MapButton/Label: マップへ", Player.Show());

            Player.Do("click InventoryButton");
            // Menu buttons act only through a confirm dialog: Cancel removes the dialog without
            // opening anything.
            Assert.Contains("ConfirmDialog/Message: 所持品を確認します", Player.Show());
            Player.Do("click CancelButton");
            Assert.DoesNotContain("ConfirmDialog/Message", Player.Show());

            Do("click InventoryButton", "click ConfirmButton", "wait 0.6");
            Assert.Contains("InventoryPanel/Items/Title", Player.Show());
            Do("click TabGoods", "wait 0.6");
            Assert.Contains("InventoryPanel/Goods/Title", Player.Show());
            Assert.DoesNotContain("InventoryPanel/Items/Title", Player.Show());

            // Escape closes the menu with its open panel; the next Escape opens the menu alone.
            Do("key Escape", "wait 0.6");
            Assert.DoesNotContain("InventoryPanel/", Player.Show());
            Assert.DoesNotContain("MainMenu/", Player.Show());
            Do("key Escape", "wait 0.6", "click MapButton");
            // In C#, the "\\n" in this string is a backslash followed by n, so the label must
            // contain those two characters rather than a line break.
            Assert.Contains("ConfirmDialog/Message: ワールドマップを\\n開きます", Player.Show());
            Do("click ConfirmButton", "wait 1.2");
            Assert.Equal("Open", Scene);
        }

        [Fact]
        public void TheGalleryPagesItsEntriesAndPlaysTheUnlockedOnes()
        {
            Boot("Gallery");
            ((CompletedAnimationsData)Scenes.Asset("CompletedAnimationsData")).AddAnimation("w1-s02");
            Player.Frames(2);
            var shown = Player.Show();
            Assert.Contains("GalleryUI/PageText: 1 / 2", shown);
            Assert.Contains("GalleryUI/BookText: ストーリー", shown);
            Assert.Contains("Grid/w1-s01/ロック/Mark: ロック", shown);
            Assert.DoesNotContain("Grid/w1-s02/ロック", shown);

            Player.Do("click Grid/w1-s01");
            // Clicking a locked entry shows no stage. An unlocked one hides the gallery UI and
            // plays with its caption, and the gallery returns after 3.1 s.
            Assert.DoesNotContain("Stage/", Player.Show());
            Player.Do("click Grid/w1-s02");
            Assert.Contains("Stage/TextBox/Caption: w1-s02", Player.Show());
            Assert.DoesNotContain("GalleryUI", Player.Show());
            Player.Wait(3.1f);
            Assert.Contains("GalleryUI/PageText: 1 / 2", Player.Show());
            Assert.DoesNotContain("Stage/", Player.Show());

            Player.Do("key RightArrow");
            Assert.Contains("PageText: 2 / 2", Player.Show());
            // Left returns to page 1, so Next must show page 2 with w2-s01. Prev then Down
            // switches the book instead of the page.
            Do("key LeftArrow", "click NextButton");
            Assert.Contains("Grid/w2-s01", Player.Show());
            Do("click PrevButton", "key DownArrow");
            Assert.Contains("BookText: ルーム", Player.Show());

            Player.Do("key Escape");
            Assert.Contains("BackMenu/Question: 部屋に戻りますか？", Player.Show());
            Do("click YesButton", "frames 2");
            Assert.Equal("Room", Scene);
        }

        [Fact]
        public void EachSceneHasItsMusicEffectsPlayAndTheVolumesLastIntoTheNextRun()
        {
            var dir = NewDir();
            var logs = Map.Logs();
            Boot("Title", dir);
            Player.Frames(2);
            Assert.Equal("BGM_Title", AudioManager.Instance.bgmSource.clip.name);
            // Logs were collected from before Boot, so the first BGM line written at start-up is
            // captured.
            Assert.Contains("[sound] BGM_Title 1", logs);
            // The 2.2 s wait covers the change to the gallery music before it is checked as
            // playing.
            Do("scene Gallery", "wait 2.2");
            Assert.Equal("BGM_Gallery", AudioManager.Instance.bgmSource.clip.name);
            Assert.True(AudioManager.Instance.bgmSource.isPlaying);
            Player.Do("click NextButton");
            Assert.True(Played("Smartphone-ButtonClick"));
            Assert.Contains("[sound] Smartphone-ButtonClick 1", logs);

            Do("scene Room", "frames 2");
            OpenMenuPanel("OptionButton");
            // Dragging the BGM slider 150 px right gives a music volume of 1.5; dragging the SE
            // slider 60 px left gives an effect volume of 0.8.
            Do("drag BGMSlider 150 0", "drag SESlider -60 0");
            Assert.Equal(1.5f, AudioManager.Instance.bgmVolume, 3);
            Assert.Equal(0.8f, AudioManager.Instance.sfxVolume, 3);
            Player.Quit();

            // Booting again on the same directory must bring back both volumes, with the SE slider
            // showing the stored 0.8.
            Boot("Room", dir);
            Player.Frames(2);
            Assert.Equal(1.5f, AudioManager.Instance.bgmVolume, 3);
            Assert.Equal(0.8f, Player.Find("SESlider").GetComponent<UnityEngine.UI.Slider>().value, 3);
        }

        [Fact]
        public void TheLoadingScreenThePreloadedRoomAndTheReloadChangeScenes()
        {
            Boot("Title");
            Do("frames 2", "click ContinueButton");
            // Continue first shows the loading screen while Title is still active; four frames
            // later Room is active.
            Assert.Contains("LoadingScreen/LoadingText: Loading", Player.Show());
            Assert.Equal("Title", Scene);
            Player.Frames(4);
            Assert.Equal("Room", Scene);

            // Gallery preloads Room; Yes switches it in at once.
            Do("scene Gallery", "frames 4", "key Escape", "click YesButton");
            Assert.Equal("Room", Scene);

            // The page is moved to 2 before the reload, so page 1 / 2 afterwards shows the gallery
            // started over.
            Do("scene Gallery", "frames 2", "key RightArrow", "click ReloadButton", "frames 2");
            Assert.Equal("Gallery", Scene);
            Assert.Contains("PageText: 1 / 2", Player.Show());
        }

        [Fact]
        public void WhatTheRunChangedIsSavedOnQuitAndThereOnTheNextStart()
        {
            var dir = NewDir();
            Boot("Room", dir);
            Player.Frames(2);
            // Each line changes a different kept asset. Every change must survive quitting through
            // the menu and booting again on the same directory.
            Assets.Get<PlayerInventory>().money = 777;
            Assets.Get<PlayerStatusData>().lv = 3;
            Assets.Get<AffinityData>().currentAffinity = 42;
            Assets.Get<EventManager>().eventFlags.Add(new EventManager.EventFlag("テスト", false, true));
            ((CompletedAnimationsData)Scenes.Asset("CompletedAnimationsData")).AddAnimation("w2-s01");
            Assets.Get<GoodsInventory>().goodsInventory.Add(new GoodsInventory.InventoryGoodsData { id = 5, quantity = 1 });
            Assets.Get<WorldProgressData>().currentWorldIndex = 2;
            Assets.Get<HandData>().hand.Add(new HandData.CardEffectData { Name = "回復" });

            OpenMenuPanel("QuitButton");
            Assert.True(Player.Ended);

            // No frames are advanced before the checks, so the values must already be restored
            // during Boot.
            Boot("Room", dir);
            Assert.Equal(777, Assets.Get<PlayerInventory>().money);
            Assert.Equal(3, Assets.Get<PlayerStatusData>().lv);
            Assert.Equal(42, Assets.Get<AffinityData>().currentAffinity);
            Assert.True(Assets.Get<EventManager>().IsEventCompleted("テスト"));
            Assert.Contains("w2-s01", Assets.Get<CompletedAnimationsData>().completedAnimations);
            Assert.Single(Assets.Get<GoodsInventory>().goodsInventory, g => g.id == 5);
            Assert.Equal(2, Assets.Get<WorldProgressData>().currentWorldIndex);
            Assert.Single(Assets.Get<HandData>().hand, c => c.Name == "回復");
        }

        [Fact]
        public void ATabClickedBackBeforeItsSlideEndsKeepsItsPageShown()
        {
            Boot("Room");
            Player.Frames(2);
            OpenMenuPanel("OptionButton");
            // Switching back to Sound only five frames into the slide to Other must still end with
            // Sound shown and no Other page left.
            Do("click TabOther", "frames 5", "click TabSound", "wait 0.6");
            Assert.Contains("OptionPanel/Sound/Title", Player.Show());
            Assert.DoesNotContain("OptionPanel/Other/", Player.Show());
        }

        [Fact]
        public void TheMenuGalleryButtonWaitsForItsEventAndOpensTheGallery()
        {
            Boot("Room");
            Do("frames 2", "key Escape", "wait 0.6");
            // Without the gallery event completed, the menu has no gallery button. The menu is
            // closed before the flag is added and opened again afterwards.
            Assert.DoesNotContain("GalleryButton", Player.Show());
            Do("key Escape", "wait 0.6");
            Assets.Get<EventManager>().eventFlags.Add(new EventManager.EventFlag(Scenes.GalleryEvent, false, true));
            Do("key Escape", "wait 0.6", "click GalleryButton", "click ConfirmButton", "wait 1.2");
            Assert.Equal("Gallery", Scene);
        }

        [Fact]
        public void InOpenTheFirstMenuButtonGoesHomeThroughTheFlowchart()
        {
            Boot("Open");
            // In Open, the home button asks first, and confirming it returns to Room.
            Do("frames 2", "key Escape", "wait 0.6", "click HomeButton");
            Assert.Contains("ConfirmDialog/Message: 自宅へ戻ります", Player.Show());
            Do("click ConfirmButton", "wait 1.2");
            Assert.Equal("Room", Scene);
        }

        [Fact]
        public void TheLoadingLabelWavesWithoutLosingItsLetters()
        {
            Boot("Title");
            Do("frames 2", "click ContinueButton");
            // The 7 characters of "Loading" must stay on screen while the label waves.
            var info = Player.Find("LoadingText").GetComponent<TMPro.TMP_Text>().textInfo;
            Assert.Equal(7, info.characterCount);
            foreach (var c in info.characterInfo.Take(info.characterCount))
            {
                var v = info.meshInfo[c.materialReferenceIndex].vertices;
                // In each character quad, vertex +2 must lie above and to the right of vertex +0.
                // This means the wave only shifts the quads and never collapses or flips them.
                Assert.True(v[c.vertexIndex + 2].x > v[c.vertexIndex].x && v[c.vertexIndex + 2].y > v[c.vertexIndex].y);
            }
        }

        [Fact]
        public void ReturningToTitleKeepsOneOfEachKeptObject()
        {
            Boot("Title");
            // Going to Gallery and back to Title must not leave duplicate copies of the objects
            // kept across scenes. The tracker records Gallery as the previous scene, and title
            // music plays again.
            Do("frames 2", "scene Gallery", "scene Title", "frames 2");
            Assert.Single(UnityEngine.Object.FindObjectsOfType<AudioManager>());
            Assert.Single(UnityEngine.Object.FindObjectsOfType<ScriptableObjectManager>());
            Assert.Equal("Gallery", SceneTracker.Instance.PreviousSceneName);
            Assert.Equal("BGM_Title", AudioManager.Instance.bgmSource.clip.name);
        }
    }
}
