// The objects that Title makes and keeps across scenes: AudioManager, FontAssetsManager, SceneTracker, ScriptableObjectManager.
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        // The sound effects the game plays by name, and one music clip per scene.
        public static readonly string[] SfxNames = { "はずれ", "カード", "レジ", "回復", "撃破", "攻撃", "突入", "開錠", "Smartphone-ButtonClick" };
        /// <summary>
        /// Builds the managers that persist across scenes. AudioManager gets three AudioSources and
        /// clips created in code: one BGM clip per SceneNames entry, listed both in its bgmClips
        /// and in that scene's SceneBGMData entry, and one sound-effect clip per SfxNames entry.
        /// FontAssetsManager gets a FontSettings holding three named TMP font assets, and
        /// SceneTracker is added with no settings. ScriptableObjectManager receives the StateAssets
        /// in their listed order, each resolved through Asset.
        /// </summary>
        public static readonly string[] SceneNames = { "Title", "Open", "Nanido", "Typing", "Room", "Gallery", "Story" };

        // The assets whose state ScriptableObjectManager saves and reads back.
        public static readonly string[] StateAssets =
        {
            "WorldProgressData", "PlayerStatusData", "PlayerInventory", "MapInventory", "GoodsInventory", "HandData",
            "CardData", "EventManager", "AffinityData", "SituationTracker", "CompletedAnimationsData", "ScoreRecordData",
            "FirstMapIn", "SelectedMapData", "GameProgressData", "DifficultyData",
        };

        public static void BuildPersistent()
        {
            var audio = Build.Go("AudioManager");
            // Each clip is 88,200 samples, 2 channels, at 44,100 Hz and not streamed, which makes
            // 2 seconds per clip.
            var clip = new System.Func<string, AudioClip>(n => AudioClip.Create(n, 44100 * 2, 2, 44100, false));
            var bgm = ScriptableObject.CreateInstance<SceneBGMData>();
            bgm.name = "SceneBGMData";
            var bgmClips = new List<AudioClip>();
            // One entry per scene name. For example, "Room" gets the clip "BGM_Room".
            foreach (var scene in SceneNames)
            {
                var c = clip("BGM_" + scene);
                bgmClips.Add(c);
                // The same clip object c goes into both bgmClips and that scene's SceneBGM entry.
                bgm.sceneBGMList.Add(new SceneBGM { sceneName = scene, bgmClips = new List<AudioClip> { c } });
            }
            var sfx = new List<AudioClip>();
            // The sound-effect clips follow the order of SfxNames and take its names.
            foreach (var n in SfxNames) sfx.Add(clip(n));
            // The loop-sound source gets an empty clip list.
            Build.Add<AudioManager>(audio,
                ("bgmSource", Build.Go("BGM", audio.transform).AddComponent<AudioSource>()),
                ("sfxSource", Build.Go("SFX", audio.transform).AddComponent<AudioSource>()),
                ("loopSfxSource", Build.Go("LoopSFX", audio.transform).AddComponent<AudioSource>()),
                ("bgmClips", bgmClips), ("sfxClips", sfx), ("loopSfxClips", new List<AudioClip>()),
                ("sceneBGMData", bgm));

            // The untyped, typed and current fonts are three separate assets that carry only their
            // names.
            var fonts = ScriptableObject.CreateInstance<FontSettings>();
            fonts.fontUntyped = Font("Untyped");
            fonts.fontTyped = Font("Typed");
            fonts.fontCurrent = Font("Current");
            Build.Add<FontAssetsManager>(Build.Go("FontAssetsManager"), ("FontAssets", fonts));

            Build.Add<SceneTracker>(Build.Go("SceneTracker"));

            var states = new List<ScriptableObject>();
            // Asset has a case for each of the 16 StateAssets names, so this loop never reaches
            // its throw. Any name added to StateAssets needs a matching case in Asset.
            foreach (var n in StateAssets) states.Add(Asset(n));
            Build.Add<ScriptableObjectManager>(Build.Go("ScriptableObjectManager"), ("scriptableObjects", states));
        }

        /// <summary>
        /// Makes a TMP font asset that has only its name set.
        /// </summary>
        private static TMP_FontAsset Font(string name)
        {
            var f = ScriptableObject.CreateInstance<TMP_FontAsset>();
            f.name = name;
            return f;
        }

        // A state asset by its name (MapInventory is a second PlayerInventory).
        public static ScriptableObject Asset(string name) => name switch
        {
            "MapInventory" => Assets.Get<PlayerInventory>("MapInventory"),
            "WorldProgressData" => Assets.Get<WorldProgressData>(),
            "PlayerStatusData" => Assets.Get<PlayerStatusData>(),
            "PlayerInventory" => Assets.Get<PlayerInventory>(),
            "GoodsInventory" => Assets.Get<GoodsInventory>(),
            "HandData" => Assets.Get<HandData>(),
            "CardData" => Assets.Get<CardData>(),
            "EventManager" => Assets.Get<EventManager>(),
            "AffinityData" => Assets.Get<AffinityData>(),
            "SituationTracker" => Assets.Get<SituationTracker>(),
            "CompletedAnimationsData" => Assets.Get<CompletedAnimationsData>(),
            "ScoreRecordData" => Assets.Get<ScoreRecordData>(),
            "FirstMapIn" => Assets.Get<FirstMapIn>(),
            "SelectedMapData" => Assets.Get<SelectedMapData>(),
            "GameProgressData" => Assets.Get<GameProgressData>(),
            "DifficultyData" => Assets.Get<DifficultyData>(),
            _ => throw new System.ArgumentException("no state asset " + name),
        };
    }
}
