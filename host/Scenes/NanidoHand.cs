// The hand of cards in the Nanido scene: HandUI with CardHandManager, the card prefab, panels, buttons, tooltip and count.
using HexEditor;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// Builds the card-hand UI under the given canvas and returns its HandUI. A single
        /// CardHandManager, built on its own GameObject from data assets, is shared by HandUI and
        /// HandCountDisplay, so both read the same hand. A card prefab is assembled from an Image,
        /// a HandCardEffectView over large and small texts and icons, and a CardClickHandler, and
        /// is handed to HandUI as its card template. The panels, buttons, texts, tooltip and the
        /// caller's PlayerController all go to HandUI by field name, and everything but the manager
        /// sits under one full-screen root.
        /// </summary>
        static HandUI BuildHand(RectTransform canvas, PlayerController controller)
        {
            // The root spans the full 1920 x 1080 reference area at offset (0, 0), so the
            // positions given below are offsets inside that area.
            var root = Build.Rect("Hand", canvas, 1920, 1080, 0, 0);
            // Every input is looked up through Assets.Get by type; only the used-card effect is
            // also picked by its name, "UsedCardEffect".
            var manager = Build.Add<CardHandManager>(Build.Go("CardHandManager"), ("cardData", Assets.Get<CardData>()),
                ("difficultyRange", Assets.Get<WorldDifficultyRange>()), ("difficultyData", Assets.Get<DifficultyData>()), ("handData", Assets.Get<HandData>()),
                ("usedCardEffect", Assets.Get<CardEffect>("UsedCardEffect")), ("playerStatusData", Assets.Get<PlayerStatusData>()), ("firstMapIn", Assets.Get<FirstMapIn>()));

            // The card prefab: big and small text and icon, clickable.
            var card = Build.Prefab("Card", 120, 180).gameObject;
            // The Image is added first, so the card has a graphic that UI raycasts can hit before
            // the click handler is attached.
            card.AddComponent<Image>();
            // The large icon is 80 x 80 and raised 30 above the card's centre, while the small
            // icon is 30 x 30 in the lower-left at (-40, -70), so the two layouts do not overlap.
            Build.Add<HandCardEffectView>(card, ("cardEffectText", Build.Text("Text", card.transform, "")), ("smallCardEffectText", Build.Text("SmallText", card.transform, "")),
                ("cardEffectImage", Build.Rect("Icon", card.transform, 80, 80, 0, 30).gameObject.AddComponent<Image>()),
                ("smallCardEffectImage", Build.Rect("SmallIcon", card.transform, 30, 30, -40, -70).gameObject.AddComponent<Image>()));
            // Clicks on the card prefab are handled by CardClickHandler.
            card.AddComponent<CardClickHandler>();

            // The hand panel stands on the bottom edge: HandUI moves it up to 200 and down to -300, out of sight but for its click strip.
            var handPanel = Build.Rect("HandPanel", root, 800, 200, 0, -300);
            // With both anchors at bottom-centre, the panel's y offsets count from the bottom edge
            // of the root rather than from its middle.
            handPanel.anchorMin = handPanel.anchorMax = new Vector2(0.5f, 0f);
            var tip = Build.Rect("Tooltip", root, 500, 80, 0, 0);
            // The tooltip component, its panel and its text share one object, so showing or hiding
            // the panel affects the whole tooltip.
            var tooltip = Build.Add<CardTooltip>(tip.gameObject, ("tooltipPanel", tip), ("tooltipText", Build.Text("TooltipText", tip, "")));
            var discard = NanidoUi.Button("DiscardButton", root, "捨てる", 500, 0);
            // ClickPanel is a child of handPanel (800 x 240 at y 220), so it moves with the hand
            // panel as HandUI slides it. UsedCardPanel sits at x 800, beside the hand.
            var hand = Build.Add<HandUI>(root.gameObject, ("cardHandManager", manager), ("cardPrefab", card), ("handPanel", handPanel),
                ("usedCardPanel", Build.Rect("UsedCardPanel", root, 140, 200, 800, -300)), ("listCardPanel", Build.Rect("ListCardPanel", root, 800, 200, 0, 100)),
                ("multiCardPanel", Build.Rect("MultiCardPanel", root, 800, 200, 0, 100)), ("addCardButton", NanidoUi.Button("AddCardButton", root, "追加", -850, -100)),
                ("removeCardButton", NanidoUi.Button("RemoveCardButton", root, "削除", -850, -160)),
                ("returnAndDeleteUsedCardButton", NanidoUi.Button("ReturnUsedCardButton", root, "戻す", 800, -150)),
                ("phaseSwitchButton", NanidoUi.Button("PhaseSwitchButton", root, "整理", -850, -220)), ("discardButton", discard),
                ("multiCardButton", NanidoUi.Button("MultiCardButton", root, "複数入手", -850, -280)),
                ("confirmMultiCardButton", NanidoUi.Button("ConfirmMultiCardButton", root, "入手", -100, -50)),
                ("cancelMultiCardButton", NanidoUi.Button("CancelMultiCardButton", root, "キャンセル", 100, -50)),
                ("phaseText", Build.Text("PhaseText", root, "", -700, -400)), ("discardInfoText", Build.Text("DiscardInfoText", root, "", 500, 60)),
                ("discardLimitText", Build.Text("DiscardLimitText", root, "", 0, 250)), ("clickPanel", Build.Rect("ClickPanel", handPanel, 800, 240, 0, 220)),
                ("discardPanel", Build.Rect("DiscardPanel", root, 100, 100, -850, -400)), ("playerController", controller), ("cardTooltip", tooltip));
            // Built from the same manager as HandUI, so the count shown follows the hand that
            // HandUI edits.
            Build.Add<HandCountDisplay>(Build.Go("HandCountDisplay", root), ("cardHandManager", manager), ("handCountText", Build.Text("HandCount", root, "", 400, -400)));
            return hand;
        }
    }
}
