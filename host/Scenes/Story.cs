// The story scene: a Fungus flowchart with a message block per story event, and the way back to the room.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Host
{
    public static partial class Scenes
    {
        // The lines of each story event (EventSceneLoader broadcasts the event's name).
        public static readonly Dictionary<string, string[]> StoryLines = new Dictionary<string, string[]>
        {
            ["w1-s01"] = new[] { "はじめまして。今日からよろしくね。", "ここがあなたの部屋？ちょっと散らかってるね。" },
            ["w1-s02"] = new[] { "ねえ、約束して。次の冒険も無事に帰ってくるって。" },
            ["w1-s03"] = new[] { "ステージクリアおめでとう！ささやかだけどお祝いしよう。" },
        };

        static void BuildStory()
        {
            RoomKit.Camera();
            var fade = RoomKit.Fade();
            var heroine = RoomKit.Dialog();
            var flowchart = Build.Go("Flowchart");
            flowchart.AddComponent<Fungus.Flowchart>();
            foreach (var name in StoryEvents) if (!RoomStoryEvents.Contains(name)) RoomKit.StoryBlock(flowchart, heroine, name);
            var canvas = RoomKit.Canvas("StoryCanvas");
            var back = RoomKit.Button("Back", canvas.transform, "部屋に戻る");
            Build.Add<FadeOutAndSwitchScene>(canvas, ("fadeOutButton", back), ("fadeInOutComponent", fade), ("targetSceneName", "Room"));
            Build.Add<EventSystem>(Build.Go("EventSystem"));
        }
    }
}
