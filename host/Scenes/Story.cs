// The story scene: a Fungus flowchart with a message block per story event, and the way back to the room.
using UnityEngine;
using UnityEngine.EventSystems;

namespace Host
{
    public static partial class Scenes
    {
        // Each story event (EventSceneLoader broadcasts its name): the title the room shows once it is done, and its lines.
        public static readonly (string name, string title, string[] lines)[] Stories =
        {
            ("w1-s01", "第1話 はじめての夜", new[] { "はじめまして。今日からよろしくね。", "ここがあなたの部屋？ちょっと散らかってるね。" }),
            ("w1-s02", "第2話 ふたりの約束", new[] { "ねえ、約束して。次の冒険も無事に帰ってくるって。" }),
            ("Event_Key", "番外編 新しい鍵", new[] { "二号室の鍵？ふたりで見に行こうよ！" }),
            ("w2-s01", "第3話 小さなお祝い", new[] { "ステージクリアおめでとう！ささやかだけどお祝いしよう。" }),
        };

        static void BuildStory()
        {
            RoomKit.Camera();
            var fade = RoomKit.Fade();
            var heroine = RoomKit.Dialog();
            var flowchart = Build.Go("Flowchart");
            flowchart.AddComponent<Fungus.Flowchart>();
            foreach (var story in Stories) if (!RoomStoryEvents.Contains(story.name)) RoomKit.StoryBlock(flowchart, heroine, story.name);
            var canvas = RoomKit.Canvas("StoryCanvas");
            var back = RoomKit.Button("Back", canvas.transform, "部屋に戻る");
            Build.Add<FadeOutAndSwitchScene>(canvas, ("fadeOutButton", back), ("fadeInOutComponent", fade), ("targetSceneName", "Room"));
            Build.Add<EventSystem>(Build.Go("EventSystem"));
        }
    }
}
