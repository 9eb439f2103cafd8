// The room menu's shop (buying goods), sale of exchange items, goods bag, purchase drop and the inventory checks.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using K = Host.ShopKit;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// Builds the room's shop, sale and bag pages on the given canvas, plus a non-UI object for
        /// the owned-goods checks. Each part is added with Build.Add, which pairs field names with
        /// the objects built for them. The assets fetched at the top are passed around as single
        /// objects: one PlayerInventory goes to the shop manager, the seller and both exchange
        /// lists, and one GoodsInventory goes to the shop, the bag and every check.
        /// </summary>
        static partial void BuildShopMenus(Transform canvas)
        {
            var items = Assets.Get<PlayerItemData>();
            // The same goods and player inventories are handed to several components below, so
            // they are fetched once here.
            var goods = Assets.Get<GoodsInventory>();
            var player = Assets.Get<PlayerInventory>();
            // The pause menu's shop and inventory pages hold the parts when it is there.
            Transform Page(string path) => canvas.Find(path) ?? canvas;

            // Shop: goods list, confirmation panel (details, owned count, quantity), purchase panel.
            var shop = Build.Rect("Shop", Page("ShopPanel/Buy"), 900, 1000);
            // The rows flag gives a vertical list whose height follows its rows. The content
            // returned here becomes the ShopInventoryManager's contentPanel, and the scroll view
            // becomes its scrollRect.
            var (shopList, shopContent) = K.Scroll("List", shop, 800, 600, 0, 150, true);
            // Confirm and the Purchase panel below both sit at offset (0, -200) inside the shop,
            // so they overlap in the same place.
            var confirm = Build.Rect("Confirm", shop, 800, 500, 0, -200);
            var detail = K.Detail(confirm);
            var qty = Build.Rect("Quantity", confirm, 400, 80, 0, -100);
            // The number text starts at "1" and the reset button is also labelled "1".
            var counter = Build.Add<IncrementDecrementController>(qty.gameObject, ("numberText", Build.Text("Number", qty, "1")),
                ("incrementButton", K.Btn("Plus", qty, "+")), ("decrementButton", K.Btn("Minus", qty, "-")), ("resetButton", K.Btn("Reset", qty, "1")));
            var purchase = Build.Rect("Purchase", shop, 800, 300, 0, -200);
            // At x 700 the drop panel sits to the right of the 900-wide shop panel. It is the
            // range that PurchaseItemDisplay gets as slideRangePanel.
            var drop = Build.Rect("Drop", shop, 400, 600, 700, 0);
            var bagIcon = Build.Rect("BagIcon", drop, 80, 80, 0, -250);
            bagIcon.gameObject.AddComponent<Image>();
            // The bag icon starts hidden. Only PurchaseItemDisplay holds a reference to it.
            bagIcon.gameObject.SetActive(false);
            // The drop row keeps the child names ItemText and ItemIcon, the same names the typing
            // scene's ItemDrop prefab uses.
            var dropRow = Build.Prefab("PurchaseDrop", 300, 60);
            Build.Text("ItemText", dropRow);
            Build.Rect("ItemIcon", dropRow, 60, 60).gameObject.AddComponent<Image>();
            var display = Build.Add<PurchaseItemDisplay>(drop.gameObject, ("slideRangePanel", drop), ("purchaseItemPrefab", dropRow.gameObject), ("bagIcon", bagIcon.gameObject));
            // The stage table maps "w1-s01" to shop level 1 and "w1-s02" to level 2, and the
            // second entry also carries item 4003. The item event ties goods 4002 to "Event_Key",
            // which is also a story name in the Story scene's table.
            Build.Add<ShopInventoryManager>(shop.gameObject,
                ("eventManager", Assets.Get<EventManager>()), ("worldProgressData", Assets.Get<WorldProgressData>()), ("playerItemData", items),
                ("worldStageShopLevels", new List<ShopInventoryManager.WorldStageShopLevel>
                {
                    new ShopInventoryManager.WorldStageShopLevel { worldStage = "w1-s01", shopLevel = 1 },
                    new ShopInventoryManager.WorldStageShopLevel { worldStage = "w1-s02", shopLevel = 2, itemId = 4003 },
                }),
                ("itemEvents", new List<ShopInventoryManager.ItemEvent> { new ShopInventoryManager.ItemEvent { itemId = 4002, eventName = "Event_Key" } }),
                ("buttonPrefab", K.ShopButton()), ("contentPanel", shopContent), ("scrollRect", shopList),
                ("confirmationPanel", confirm.gameObject), ("messageText", Build.Text("Message", confirm)), ("itemQuantityText", Build.Text("Owned", confirm)),
                ("confirmButton", K.Btn("OK", confirm, "購入")), ("cancelButton", K.Btn("Cancel", confirm, "やめる")), ("incrementDecrementController", counter),
                ("purchasePanel", purchase.gameObject), ("purchaseMessageText", Build.Text("Message", purchase)),
                ("purchaseConfirmButton", K.Btn("OK", purchase, "はい")), ("purchaseCancelButton", K.Btn("Cancel", purchase, "いいえ")),
                ("goodsInventory", goods), ("playerInventory", player), ("detailScrollView", detail.scroll), ("detailText", detail.text),
                ("purchaseItemDisplay", display));

            // Sale: the sell button, the exchange items in the shop and in the inventory, the dialog; the seller sits at the scene root.
            var sale = Build.Rect("Sale", Page("ShopPanel/Sell"), 900, 1000);
            // The dialog is a child of the sale page, but the ShopSale component goes on its own
            // object made by Build.Go.
            var dialog = Build.Rect("SaleDialog", sale, 600, 300);
            // Both exchange lists read the same player inventory: one sits on the sell page and
            // one on the inventory's item page.
            Build.Add<ShopSale>(Build.Go("ShopSale"),
                ("canvasObject", dialog.gameObject), ("messageText", Build.Text("Message", dialog)),
                ("confirmButton", K.Btn("OK", dialog, "")), ("cancelButton", K.Btn("Cancel", dialog, "やめる")),
                ("initialButtons", new List<Button> { K.Btn("SellButton", sale, "売却") }), ("inventory", player),
                ("shopscrollViewHandler", K.ExchangeList("SaleList", sale, player)),
                ("invscrollViewHandler", K.ExchangeList("ItemList", Page("InventoryPanel/Items"), player)));
            var bag = Build.Rect("Bag", Page("InventoryPanel/Goods"), 900, 1000);

            // Bag: usable goods list, HP text and gauge, the special item slots, the use panel.
            var (bagList, bagContent) = K.Scroll("List", bag, 800, 400, 0, 250, true);
            // The gauge strip is 300 by 20 at y 420. Its three bars below share that size and
            // position, so they are drawn on top of each other.
            var gauge = Build.Rect("Gauge", bag, 300, 20, 0, 420);
            var use = Build.Rect("Confirm", bag, 800, 400, 0, -300);
            var useDetail = K.Detail(use);
            var slots = new List<(string, object)>();
            // The loop makes four 180-wide slots for goods 4001 to 4004 at x = -300 + (id - 4001)
            // * 200, which gives -300, -100, 100 and 300, with gaps of 20. Their field names are
            // canvas4001 to canvas4004.
            for (int id = 4001; id <= 4004; id++) slots.Add(("canvas" + id, K.GoodsSlot("Canvas" + id, bag, -300 + (id - 4001) * 200, 0).gameObject));
            // The pairs are kept in a List so the slot pairs can be appended before everything is
            // passed to Build.Add as one array.
            var fields = new List<(string, object)>
            {
                ("goodsInventory", goods), ("buttonPrefab", K.BagButton()), ("contentPanel", bagContent), ("scrollRect", bagList),
                ("confirmationPanel", use.gameObject), ("messageText", Build.Text("Message", use)),
                ("confirmButton", K.Btn("OK", use, "使う")), ("cancelButton", K.Btn("Cancel", use, "やめる")),
                ("hpDisplayText", Build.Text("HP", bag)), ("playerStatusData", Assets.Get<PlayerStatusData>()),
                ("gaugeController", Build.Add<GaugeController>(gauge.gameObject, ("_backgroundGauge", Build.Rect("Background", gauge, 300, 20).gameObject),
                    ("_graceGauge", Build.Rect("Grace", gauge, 300, 20).gameObject), ("_gauge", Build.Rect("Fill", gauge, 300, 20).gameObject))),
                ("detailScrollView", useDetail.scroll), ("detailText", useDetail.text),
            };
            fields.AddRange(slots);
            Build.Add<GoodsInventoryManager>(bag.gameObject, fields.ToArray());

            // What owned goods switch on: gallery entries, item flags, the room number.
            var checks = Build.Go("ItemChecks");
            // Owning goods 4001 is mapped to the gallery entry "Omamori", and owning 4003 is
            // mapped to "Room3_1" and "Room3_2".
            Build.Add<InventoryAnimationInitializer>(checks, ("goodsInventory", goods), ("completedAnimationsData", Assets.Get<CompletedAnimationsData>()),
                ("itemAnimationMappings", new List<InventoryAnimationInitializer.ItemAnimationMapping>
                {
                    new InventoryAnimationInitializer.ItemAnimationMapping { goodsId = 4001, animationsToAdd = new List<string> { "Omamori" } },
                    new InventoryAnimationInitializer.ItemAnimationMapping { goodsId = 4003, animationsToAdd = new List<string> { "Room3_1", "Room3_2" } },
                }));
            // The Charm flag is tied to goods 4001, and the Key flag to goods 4002, 4003 and 4004.
            Build.Add<MultiFlagItemChecker>(checks, ("goodsInventory", goods), ("itemFlags", new List<MultiFlagItemChecker.ItemFlag>
            {
                new MultiFlagItemChecker.ItemFlag { flagName = "Charm", associatedItemIds = new List<int> { 4001 } },
                new MultiFlagItemChecker.ItemFlag { flagName = "Key", associatedItemIds = new List<int> { 4002, 4003, 4004 } },
            }));
            // RoomNumberSetter watches the same three ids as the Key flag.
            Build.Add<RoomNumberSetter>(checks, ("goodsInventory", goods), ("targetItemIds", new List<int> { 4002, 4003, 4004 }));
        }
    }

    // The shapes the shop menus repeat.
    static class ShopKit
    {
        /// <summary>
        /// Builds a 160 by 60 rect with an Image and a Label child, then adds the Button last and
        /// returns it.
        /// </summary>
        public static Button Btn(string name, Transform parent, string label)
        {
            var go = Build.Rect(name, parent, 160, 60).gameObject;
            go.AddComponent<Image>();
            Build.Text("Label", go.transform, label);
            return go.AddComponent<Button>();
        }

        // A scroll view: viewport and content (stacked rows sized to fit when vertical).
        public static (ScrollRect, RectTransform) Scroll(string name, Transform parent, float w, float h, float x, float y, bool rows)
        {
            // The viewport has the view's size. Content is its child, so rows are parented through
            // the returned RectTransform.
            var view = Build.Rect(name, parent, w, h, x, y);
            var viewport = Build.Rect("Viewport", view, w, h);
            // With rows, the anchors stretch from 0 to 1 horizontally, so a width of 0 makes the
            // content exactly as wide as the viewport. Without rows, both anchors are at the left
            // edge, so the width is the fixed w.
            var content = Build.Rect("Content", viewport, rows ? 0 : w, h);
            content.anchorMin = new Vector2(0, 1);
            content.anchorMax = new Vector2(rows ? 1 : 0, 1);
            // A top-left pivot and a top anchor make the content grow downward from the viewport's
            // top edge as its height changes.
            content.pivot = new Vector2(0, 1);
            if (rows)
            {
                // The layout group neither controls nor expands child heights, so each row keeps
                // its own prefab height, for example 80 for a shop button. The fitter then sets
                // the content height to the rows' total.
                Build.Add<VerticalLayoutGroup>(content.gameObject, ("m_ChildControlHeight", false), ("m_ChildForceExpandHeight", false));
                Build.Add<ContentSizeFitter>(content.gameObject, ("verticalFit", ContentSizeFitter.FitMode.PreferredSize));
            }
            // The ScrollRect goes on the outer view. It needs both the viewport and the content to
            // clip and scroll.
            var scroll = Build.Add<ScrollRect>(view.gameObject, ("m_Viewport", viewport), ("m_Content", content));
            return (scroll, content);
        }

        // The sideways-scrolling detail line of a confirmation panel.
        public static (ScrollRect scroll, TMP_Text text) Detail(Transform panel)
        {
            // Without rows, the content here is a fixed 600 by 50 strip anchored top-left.
            var (scroll, content) = Scroll("Detail", panel, 600, 50, 0, 0, false);
            var text = Build.Text("Text", content);
            // With word wrapping off, a long description stays on one line instead of breaking
            // into more lines.
            text.enableWordWrapping = false;
            return (scroll, text);
        }

        public static GameObject ShopButton()
        {
            // The Button goes on the prefab root, so the whole 800 by 80 row is the clickable
            // area.
            var p = Build.Prefab("ShopButton", 800, 80);
            Build.Add<ShopButtonController>(p.gameObject, ("itemNameText", Build.Text("Name", p)), ("itemPriceText", Build.Text("Price", p)),
                ("value1Text", Build.Text("Value", p)), ("itemImage", Icon(p)), ("itemButton", p.gameObject.AddComponent<Button>()));
            return p.gameObject;
        }

        /// <summary>
        /// A null parent makes GoodsSlot build a free-standing 800 by 80 prefab, and then x and y
        /// are unused.
        /// </summary>
        public static GameObject BagButton() => GoodsSlot("BagButton", null, 0, 0).gameObject;

        // A goods entry (bag row or special slot): name, icon, quantity and value.
        public static RectTransform GoodsSlot(string name, Transform parent, float x, float y)
        {
            // With a parent, the entry is a 180 by 180 slot placed at (x, y). Without one, it is a
            // row prefab.
            var p = parent == null ? Build.Prefab(name, 800, 80) : Build.Rect(name, parent, 180, 180, x, y);
            Build.Add<GoodsButtonController>(p.gameObject, ("itemNameText", Build.Text("Name", p)), ("quantityText", Build.Text("Quantity", p)),
                ("value1Text", Build.Text("Value", p)), ("itemImage", Icon(p)), ("itemButton", p.gameObject.AddComponent<Button>()));
            return p;
        }

        public static Image Icon(Transform parent) => Build.Rect("Icon", parent, 60, 60).gameObject.AddComponent<Image>();

        // An exchange-item list (ScrollViewHandler) over the player's inventory.
        public static ScrollViewHandler ExchangeList(string name, Transform parent, PlayerInventory inventory)
        {
            // The list is not a row layout, so its content is a fixed 800 by 400 area at offset
            // (0, -100).
            var (scroll, content) = Scroll(name, parent, 800, 400, 0, -100, false);
            var line = Build.Prefab("Line", 800, 30);
            line.gameObject.AddComponent<Image>();
            // Build.Text returns a TMP_Text, as Detail's return type shows, so the title text is
            // cast to TextMeshProUGUI here. The line container is placed under the viewport rather
            // than the content.
            return Build.Add<ScrollViewHandler>(scroll.gameObject, ("scrollRect", scroll), ("titlesText", (TextMeshProUGUI)Build.Text("Titles", content)),
                ("content", content), ("backgroundContainer", Build.Rect("Lines", scroll.viewport, 800, 400)), ("linePrefab", line.gameObject),
                ("worldListBank", Assets.Get<WorldListBank>()), ("playerInventory", inventory));
        }
    }
}
