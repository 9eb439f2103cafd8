// The pause menu of Room and Open (Escape): seven menu buttons, the confirm dialog, slide-in panels with tabbed pages, options.
using System.Collections.Generic;
using Fungus;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        // The event that must be completed before the menu shows its gallery button: the first story event.
        public const string GalleryEvent = "w1-s01";

        static readonly Vector2 ScreenSize = new Vector2(1920, 1080);

        static partial void BuildPauseMenu(Transform canvas)
        {
            // Open gets a home button where Room gets a map button; the rest of the menu is the
            // same for both scenes.
            bool open = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Open";
            Build.Add<ButtonEventTrigger>(canvas.gameObject);
            // Reuses any FadeInOut already in the scene, inactive ones included. Only when none
            // exists does it build a new overlay on this canvas.
            var fade = Object.FindObjectOfType<FadeInOut>(true) ?? FadeOverlay(canvas);

            // The menu: its buttons in the order DynamicCanvasController numbers its actions.
            var menu = Panel("MainMenu", canvas, new Vector2(480, 1080), new Vector2(-720, 0));
            // The menu starts hidden and is shown or hidden through its CanvasToggleController.
            var menuToggle = Build.Add<CanvasToggleController>(menu, ("canvasPanel", menu.transform), ("isCanvasVisible", false));
            // The labels and names arrays are paired by index and must stay the same length and
            // order.
            string[] labels = { open ? "自宅へ" : "マップへ", "ショップ", "所持品", "ギャラリー", "スコアボード", "終了", "オプション" };
            string[] names = { open ? "HomeButton" : "MapButton", "ShopButton", "InventoryButton", "GalleryButton", "RecordButton", "QuitButton", "OptionButton" };
            var buttons = new List<Button>();
            // Buttons stack down from y 400 in steps of 110, so the seventh, Options, sits at y
            // -260, above the clock at -470.
            for (int i = 0; i < labels.Length; i++) buttons.Add(Btn(names[i], menu.transform, labels[i], new Vector2(0, 400 - i * 110)));
            Build.Add<TimeDisplay>(menu, ("timeText", Text("Clock", menu.transform, "", new Vector2(0, -470))));
            // Index 3 is the gallery button; it is handed over as the panel whose visibility
            // depends on the required event. Reordering the arrays would hand over a different
            // button.
            Build.Add<MenuVisibilityController>(menu, ("canvasToggleController", menuToggle), ("menuPanel", buttons[3].gameObject),
                ("eventManager", Assets.Get<EventManager>()), ("requiredEventName", GalleryEvent));

            // The slide-in panels, each with its tabbed pages.
            var record = TabPanel("RecordPanel", canvas, "Scores", "History");
            // Each TabPanel call returns its toggle, its page switcher and its pages, in the order
            // of the page names given.
            var inventory = TabPanel("InventoryPanel", canvas, "Items", "Goods");
            var shop = TabPanel("ShopPanel", canvas, "Buy", "Sell");
            var option = TabPanel("OptionPanel", canvas, "Sound", "Other");

            // Options: the volume sliders, the link, the help panel (EscPanelActive) and the credits (CanvasToggle).
            var sound = option.pages[0].transform;
            // Both sliders go on the Sound page, at y 100 and y -100.
            Build.Add<AudioVolumeSliderController>(sound.gameObject,
                ("bgmVolumeSlider", VolumeSlider("BGMSlider", sound, 100)), ("sfxVolumeSlider", VolumeSlider("SESlider", sound, -100)));
            // Everything below goes on the Other page, the second page of the option panel.
            var other = option.pages[1].transform;
            var link = Btn("LinkButton", other, "公式サイト", new Vector2(0, 200));
            Build.Add<OpenLinkOnClick>(link.gameObject, ("linkButton", link));
            var help = Panel("HelpPanel", other, new Vector2(900, 500), Vector2.zero);
            Text("HelpText", help.transform, "ESC: メニュー", Vector2.zero);
            // EscPanelActive gets its own UI object on the Other page. The help button opens the
            // help panel through PushESCButton, and the close button inside the panel shuts it
            // through CancelESCButton.
            var esc = Build.Add<EscPanelActive>(Build.Ui("EscPanelActive", other), ("escPanel", help));
            Btn("HelpButton", other, "操作説明", new Vector2(0, 50)).onClick.AddListener(esc.PushESCButton);
            Btn("HelpCloseButton", help.transform, "閉じる", new Vector2(0, -180)).onClick.AddListener(esc.CancelESCButton);
            var credits = Panel("Credits", other, new Vector2(900, 500), Vector2.zero);
            Text("CreditsText", credits.transform, "クレジット", Vector2.zero);
            // The credits panel's parent is the Other page, so the CanvasToggle sits on that page
            // and switches the credits panel from the credits button.
            Build.Add<CanvasToggle>(credits.transform.parent.gameObject, ("targetCanvas", credits),
                ("toggleButton", Btn("CreditsButton", other, "クレジット", new Vector2(0, -100))));

            // The confirm dialog, and the controller with its flowchart's ToMap and ToRoom blocks.
            var confirm = Panel("ConfirmDialog", canvas, new Vector2(800, 400), Vector2.zero);
            var message = Text("Message", confirm.transform, "", new Vector2(0, 80));
            var ok = Btn("ConfirmButton", confirm.transform, "確認", new Vector2(-160, -100));
            var cancel = Btn("CancelButton", confirm.transform, "キャンセル", new Vector2(160, -100));
            var pause = Build.Ui("PauseMenu", canvas);
            var flowchart = Build.Add<Flowchart>(pause);
            // Fields are filled by name. roomPlayerMovement is null when no RoomPlayerMovement
            // exists in the scene, because FindObjectOfType returns null when it finds none.
            var controller = Build.Add<DynamicCanvasController>(pause,
                ("canvasObject", confirm), ("messageText", message), ("confirmButton", ok), ("cancelButton", cancel),
                ("initialButtons", buttons), ("menuToggleController", menuToggle), ("recordToggleController", record.toggle),
                ("inventoryToggleController", inventory.toggle), ("optionToggleController", option.toggle),
                ("shopToggleController", shop.toggle), ("roomPlayerMovement", Object.FindObjectOfType<RoomPlayerMovement>(true)),
                ("fadeInOut", fade), ("recordUIPanelSwitcher", record.switcher), ("inventoryUIPanelSwitcher", inventory.switcher),
                ("optionUIPanelSwitcher", option.switcher), ("shopUIPanelSwitcher", shop.switcher), ("flowchart", flowchart));
            // Each block's name and message are both "ToMap" or "ToRoom", so sending that message
            // to the flowchart runs the matching controller method.
            MessageBlock(flowchart, "ToMap", controller.ToMap);
            MessageBlock(flowchart, "ToRoom", controller.ToRoom);
        }

        // A panel that slides in from below: full screen, a background that closes it on click, tab buttons and pages.
        static (CanvasToggleController toggle, UIPanelSwitcher switcher, List<GameObject> pages) TabPanel(string name, Transform parent, params string[] pageNames)
        {
            // The panel covers the full screen; the background is added first so pages and tabs
            // lie above it.
            var panel = Build.Ui(name, parent);
            Size(panel, ScreenSize, Vector2.zero);
            // The panel starts hidden; its toggle is returned to the caller and also handed to the
            // switcher.
            var toggle = Build.Add<CanvasToggleController>(panel, ("canvasPanel", panel.transform), ("isCanvasVisible", false));
            var back = Panel("Back", panel.transform, ScreenSize, Vector2.zero);
            var pages = new List<GameObject>();
            var tabs = new List<Button>();
            for (int i = 0; i < pageNames.Length; i++)
            {
                // Pages are created before the tabs, so the tab buttons, as later siblings, are
                // drawn on top of the pages.
                var page = Build.Ui(pageNames[i], panel.transform);
                Size(page, ScreenSize, Vector2.zero);
                Text("Title", page.transform, pageNames[i], new Vector2(0, 380));
                pages.Add(page);
            }
            for (int i = 0; i < pageNames.Length; i++)
                tabs.Add(Btn("Tab" + pageNames[i], panel.transform, pageNames[i], new Vector2(-700 + i * 260, 480)));
            // Tab i and page i share an index in the switcher's lists. Each panel passes its own
            // toggle as recordToggleController, whatever the panel is.
            var switcher = Build.Add<UIPanelSwitcher>(panel, ("panelButtons", tabs), ("uiObjects", pages),
                ("panelObject", back), ("recordToggleController", toggle));
            return (toggle, switcher, pages);
        }

        static Slider VolumeSlider(string name, Transform parent, float y)
        {
            var go = Build.Ui(name, parent);
            Size(go, new Vector2(600, 40), new Vector2(0, y));
            var slider = Build.Add<Slider>(go);
            // The slider's range runs from the default minimum of 0 up to 2.
            slider.maxValue = 2f;
            return slider;
        }

        // A Fungus block started by the message, running each action in turn (Invoke Event commands), then the waits between.
        static Block MessageBlock(Flowchart flowchart, string message, params UnityAction[] actions)
        {
            // Block and message share one name, so the message that starts the block is the
            // block's own name.
            var block = Build.Add<Block>(flowchart.gameObject, ("BlockName", message), ("MessageName", message));
            // Actions become commands in argument order. With no actions the block holds no
            // commands until the caller adds some, as the gallery does.
            foreach (var action in actions) block.CommandList.Add(Invoke(flowchart.gameObject, action));
            return block;
        }

        /// <summary>
        /// Adds an InvokeEvent component to the given object, then appends the action as a listener
        /// to the command's staticEvent, fetched by field name through Build.Get.
        /// </summary>
        static Command Invoke(GameObject on, UnityAction action)
        {
            var command = Build.Add<InvokeEvent>(on);
            ((UnityEvent)Build.Get(command, "staticEvent")).AddListener(action);
            return command;
        }

        // ---- shapes the UI builders share

        // A root canvas laid over the screen, with a raycaster, and the scene's EventSystem.
        static Transform UiCanvas(string name)
        {
            var canvas = Build.Canvas(name);
            // The search includes inactive objects, so a scene never gets a second EventSystem
            // from here.
            if (Object.FindObjectOfType<EventSystem>(true) == null) Build.Add<EventSystem>(Build.Go("EventSystem"));
            return canvas;
        }

        // The full-screen black overlay that fades scene changes, clear at start.
        static FadeInOut FadeOverlay(Transform canvas)
        {
            var go = Panel("Fade", canvas, ScreenSize, Vector2.zero);
            go.GetComponent<Image>().color = Color.black;
            var group = Build.Add<CanvasGroup>(go);
            // The overlay stays fully transparent until FadeInOut changes the group's alpha.
            group.alpha = 0f;
            // With raycasts off, the clear overlay does not swallow clicks meant for the UI under
            // it.
            group.blocksRaycasts = false;
            return Build.Add<FadeInOut>(go);
        }

        static void Size(GameObject go, Vector2 size, Vector2 position)
        {
            // The cast needs a RectTransform on the object, as GalleryEntry ensures by adding one
            // before calling Size; a plain Transform makes the cast throw.
            var rt = (RectTransform)go.transform;
            rt.sizeDelta = size;
            rt.anchoredPosition = position;
        }

        static GameObject Panel(string name, Transform parent, Vector2 size, Vector2 position)
        {
            var go = Build.Ui(name, parent);
            Size(go, size, position);
            Build.Add<Image>(go);
            return go;
        }

        static TextMeshProUGUI Text(string name, Transform parent, string text, Vector2 position)
        {
            var go = Build.Ui(name, parent);
            // Every text box gets the same 600 by 80 rectangle, whatever its content.
            Size(go, new Vector2(600, 80), position);
            var t = Build.Add<TextMeshProUGUI>(go);
            t.text = text;
            return t;
        }

        static Button Btn(string name, Transform parent, string label, Vector2 position)
        {
            // A button is a 240 by 80 image panel with a label child; the Button component goes on
            // the panel itself.
            var go = Panel(name, parent, new Vector2(240, 80), position);
            Text("Label", go.transform, label, Vector2.zero);
            return Build.Add<Button>(go);
        }
    }
}
