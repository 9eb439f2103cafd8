// The hand of cards in the Nanido scene: HandUI with CardHandManager, the card prefab, panels, buttons, tooltip and count.
using HexEditor;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        static HandUI BuildHand(RectTransform canvas, PlayerController controller)
        {
            var root = NanidoUi.Rect("Hand", canvas, 1920, 1080, 0, 0);
            var manager = Build.Add<CardHandManager>(Build.Go("CardHandManager"), ("cardData", Assets.Get<CardData>()),
                ("difficultyRange", Assets.Get<WorldDifficultyRange>()), ("difficultyData", Assets.Get<DifficultyData>()), ("handData", Assets.Get<HandData>()),
                ("usedCardEffect", Assets.Get<CardEffect>("UsedCardEffect")), ("playerStatusData", Assets.Get<PlayerStatusData>()), ("firstMapIn", Assets.Get<FirstMapIn>()));

            // The card prefab: big and small text and icon, clickable.
            var card = NanidoUi.Prefab("Card", 120, 180);
            card.AddComponent<Image>();
            Build.Add<HandCardEffectView>(card, ("cardEffectText", NanidoUi.Text("Text", card.transform, "")), ("smallCardEffectText", NanidoUi.Text("SmallText", card.transform, "")),
                ("cardEffectImage", NanidoUi.Rect("Icon", card.transform, 80, 80, 0, 30).gameObject.AddComponent<Image>()),
                ("smallCardEffectImage", NanidoUi.Rect("SmallIcon", card.transform, 30, 30, -40, -70).gameObject.AddComponent<Image>()));
            card.AddComponent<CardClickHandler>();

            var handPanel = NanidoUi.Rect("HandPanel", root, 800, 200, 0, -300);
            var tip = NanidoUi.Rect("Tooltip", root, 500, 80, 0, 0);
            var tooltip = Build.Add<CardTooltip>(tip.gameObject, ("tooltipPanel", tip), ("tooltipText", NanidoUi.Text("TooltipText", tip, "")));
            var discard = NanidoUi.Button("DiscardButton", root, "捨てる", 500, 0);
            var hand = Build.Add<HandUI>(root.gameObject, ("cardHandManager", manager), ("cardPrefab", card), ("handPanel", handPanel),
                ("usedCardPanel", NanidoUi.Rect("UsedCardPanel", root, 140, 200, 800, -300)), ("listCardPanel", NanidoUi.Rect("ListCardPanel", root, 800, 200, 0, 100)),
                ("multiCardPanel", NanidoUi.Rect("MultiCardPanel", root, 800, 200, 0, 100)), ("addCardButton", NanidoUi.Button("AddCardButton", root, "追加", -850, -100)),
                ("removeCardButton", NanidoUi.Button("RemoveCardButton", root, "削除", -850, -160)),
                ("returnAndDeleteUsedCardButton", NanidoUi.Button("ReturnUsedCardButton", root, "戻す", 800, -150)),
                ("phaseSwitchButton", NanidoUi.Button("PhaseSwitchButton", root, "整理", -850, -220)), ("discardButton", discard),
                ("multiCardButton", NanidoUi.Button("MultiCardButton", root, "複数入手", -850, -280)),
                ("confirmMultiCardButton", NanidoUi.Button("ConfirmMultiCardButton", root, "入手", -100, -50)),
                ("cancelMultiCardButton", NanidoUi.Button("CancelMultiCardButton", root, "キャンセル", 100, -50)),
                ("phaseText", NanidoUi.Text("PhaseText", root, "", -700, -400)), ("discardInfoText", NanidoUi.Text("DiscardInfoText", root, "", 500, 60)),
                ("discardLimitText", NanidoUi.Text("DiscardLimitText", root, "", 0, 250)), ("clickPanel", NanidoUi.Rect("ClickPanel", handPanel, 800, 40, 0, 120)),
                ("discardPanel", NanidoUi.Rect("DiscardPanel", root, 100, 100, -850, -400)), ("playerController", controller), ("cardTooltip", tooltip));
            Build.Add<HandCountDisplay>(Build.Go("HandCountDisplay", root), ("cardHandManager", manager), ("handCountText", NanidoUi.Text("HandCount", root, "", 400, -400)));
            return hand;
        }
    }
}
