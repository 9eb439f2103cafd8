// The Gallery scene: page sets of entries unlocked by CompletedAnimationsData, a Fungus block per entry, the way back to Room.
using System.Collections.Generic;
using Fungus;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        // The gallery's books: name, entries (the animation names the story, the room and owned goods complete), entries per page.
        public static readonly (string name, string[] entries, int perPage)[] GalleryBooks =
        {
            ("ストーリー", new[] { "w1-s01", "w1-s02", "w2-s01" }, 2),
            ("ルーム", new[] { "Talk", "Sleep" }, 2),
            ("グッズ", new[] { "Omamori", "Room3_1", "Room3_2" }, 2),
        };

        static void BuildGallery()
        {
            var canvas = UiCanvas("GalleryCanvas");
            Build.Add<ButtonEventTrigger>(canvas.gameObject);

            // The entry view a block plays: the image (animated, N/G toggle its loop) and its text box (Space hides both).
            var stage = Build.Ui("Stage", canvas);
            var image = Panel("Anime", stage.transform, ScreenSize, Vector2.zero);
            var animator = Build.Add<Animator>(image);
            animator.currentClipName = "gallery_loop";
            var box = Panel("TextBox", stage.transform, new Vector2(1600, 240), new Vector2(0, -400));
            var caption = Text("Caption", box.transform, "", Vector2.zero);
            stage.SetActive(false);
            var toggle = Build.Add<AnimatorToggleController>(Build.Go("AnimatorToggle"), ("animators", new List<Animator> { animator }));
            var space = Build.Add<ButtonActive>(stage, ("Anime", image.GetComponent<Image>()), ("Panel", box));

            // The gallery UI: grid, page and book, buttons; ReloadButton restarts the scene.
            var ui = Build.Ui("GalleryUI", canvas);
            var grid = Build.Ui("Grid", ui.transform);
            Size(grid, new Vector2(1400, 700), Vector2.zero);
            var layout = Build.Add<GridLayoutGroup>(grid);
            var reloader = Build.Add<SceneReloader>(Build.Go("SceneReloader"));
            Btn("ReloadButton", ui.transform, "リロード", new Vector2(800, 460)).onClick.AddListener(reloader.ReloadCurrentScene);

            var back = Panel("BackMenu", canvas, new Vector2(800, 400), Vector2.zero);
            Text("Question", back.transform, "部屋に戻りますか？", new Vector2(0, 80));
            // Room preloads while the question is up; Yes switches it in (and starts the controller's fade and load).
            var preload = Build.Add<PreloadRoomScene>(back);
            var yes = Btn("YesButton", back.transform, "はい", new Vector2(-160, -100));
            yes.onClick.AddListener(preload.ActivateRoomScene);
            var flowchart = Build.Add<Flowchart>(Build.Go("Flowchart"));
            var controller = Build.Add<PaginatedGridController>(Build.Go("PaginatedGrid"),
                ("gridLayout", grid.transform), ("gridLayoutGroup", layout),
                ("nextPageButton", Btn("NextButton", ui.transform, "→", new Vector2(800, -460))),
                ("previousPageButton", Btn("PrevButton", ui.transform, "←", new Vector2(-800, -460))),
                ("pageText", Text("PageText", ui.transform, "", new Vector2(0, -460))),
                ("bookText", Text("BookText", ui.transform, "", new Vector2(0, 460))),
                ("targetObject", ui), ("flowchart", flowchart), ("animatorToggleController", toggle),
                ("completedAnimationsData", Asset("CompletedAnimationsData")), ("menuObject", back),
                ("yesButton", yes),
                ("noButton", Btn("NoButton", back.transform, "いいえ", new Vector2(160, -100))),
                ("fadeInOut", FadeOverlay(canvas)));

            // Each book's entries as prefabs, and a block per entry: show the entry, wait, then give the gallery back.
            var sets = new List<PaginatedGridController.PageSet>();
            foreach (var (name, entries, perPage) in GalleryBooks)
            {
                var set = new PaginatedGridController.PageSet { setName = name, elementsPerPage = perPage, spacing = new Vector2(20, 20), elements = new List<GameObject>() };
                foreach (var entry in entries)
                {
                    set.elements.Add(GalleryEntry(entry));
                    var block = MessageBlock(flowchart, entry, () => { stage.SetActive(true); caption.text = entry; space.isFTrue(); });
                    block.CommandList.Add(Build.Add<Wait>(flowchart.gameObject, ("_duration", 3f)));
                    block.CommandList.Add(Invoke(flowchart.gameObject, () => { space.isFFalse(); stage.SetActive(false); controller.ToggleActiveState(); }));
                }
                sets.Add(set);
            }
            controller.pageSets = sets;
        }

        // An entry prefab: a button with its label and the "ロック" cover shown while it is locked.
        static GameObject GalleryEntry(string name)
        {
            var prefab = GameObject.CreatePrefab(name);
            prefab.AddComponent<RectTransform>();
            Size(prefab, new Vector2(320, 320), Vector2.zero);
            Build.Add<Image>(prefab);
            Build.Add<Button>(prefab);
            Text("Label", prefab.transform, "", Vector2.zero);
            Text("Mark", Panel("ロック", prefab.transform, new Vector2(320, 320), Vector2.zero).transform, "ロック", Vector2.zero);
            return prefab;
        }
    }
}
