/*
 * Exercises the shop, sale and bag panels reached from the pause menu in the Room scene. Room
 * boots into a fresh data folder and seeds progress, money, items and HP. It then runs an optional
 * setup and reloads Room so the scene is built from that state. Open goes through Escape, the menu
 * button, the confirm button and a tab, then waits for the panel. Helpers read numbered rows,
 * owned counts of goods, the last sound effect and the shop's listed names. Tests assert texts,
 * money, inventories and the saved GoodsInventory.json.
 */
using System;
using System.IO;
using System.Linq;
using Host;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class ShopTests
    {
        private static GoodsInventory Goods => Assets.Get<GoodsInventory>();
        private static PlayerInventory Wallet => Assets.Get<PlayerInventory>();
        private static PlayerItemData Items => Assets.Get<PlayerItemData>();
        /// <summary>
        /// Set by Room, so tests can read the files the game saved in that boot's folder.
        /// </summary>
        private static string dataPath;

        // Boots Room, then loads it again, as after a scene change, with stage 1-1 cleared, 1500 yen, three herbs and
        // an iron ore to sell, HP 60 of 100, and what the setup changes.
        private static void Room(Action setup = null)
        {
            Debug.echo = false;
            // A GUID in N format gives each boot a folder name of its own.
            dataPath = Path.Combine(Path.GetTempPath(), "shop-" + Guid.NewGuid().ToString("N"));
            Player.Boot("Room", dataPath: dataPath);
            Assets.Get<WorldProgressData>().worlds[0].stages[0].isCompleted = true;
            Wallet.money = 1500;
            Wallet.AddItem(1, 3, Items);
            Wallet.AddItem(2, 1, Items);
            Assets.Get<PlayerStatusData>().hp = 60;
            // Setup runs after the defaults, so it can override them, and before the reload, so
            // the rebuilt scene reads its changes.
            setup?.Invoke();
            Player.Do("scene Room");
            Player.Frames(1);
        }

        private static string Text(string path) => Player.Find(path).GetComponent<TMP_Text>().text;

        // A part of the nth row of a list ("ShopButton(Clone)", 2, "Price").
        private static GameObject Row(string row, int n, string part) => Player.Find($"{row}#{n}").transform.Find(part).gameObject;

        private static string RowText(string row, int n, string part) => Row(row, n, part).GetComponent<TMP_Text>().text;

        private static string[] ShopNames() => UnityEngine.Object.FindObjectsOfType<ShopButtonController>().Select(b => b.itemNameText.text).ToArray();

        /// <summary>
        /// Returns 0 when the goods are missing, through ?. and ??.
        /// </summary>
        private static int Owned(int id) => Goods.goodsInventory.Find(g => g.id == id)?.quantity ?? 0;

        /// <summary>
        /// Name of the clip the SFX source last played, or null if it has none.
        /// </summary>
        private static string LastSfx => Player.Find("AudioManager/SFX").GetComponent<AudioSource>().lastPlayed?.name;

        private static void Click(params string[] paths) { foreach (var p in paths) Player.Do("click " + p); }

        // Opens a page of the pause menu's shop or inventory panel as a player does (Escape, menu button, confirm, tab).
        private static void Open(string menuButton, string tab)
        {
            Player.Do("key Escape");
            Click(menuButton, "ConfirmButton", tab);
            // The wait lets the panel finish opening before rows are read.
            Player.Wait(0.6f);
        }

        private static void Shop(string tab = "TabBuy") => Open("ShopButton", tab);

        private static void Bag() => Open("InventoryButton", "TabGoods");

        // Job 1: stock of the level reached (w1-s01 cleared gives level 1), name, price, value; owned one-off goods hidden.
        [Fact]
        public void ShopListsTheGoodsOfTheLevelReachedWithoutOwnedOneOffGoods()
        {
            Room(() => Goods.AddGoods(4002, 1, Items));
            Shop();
            // Rows are numbered from 1. Row 1 is priced 50 and valued 30, and row 4's Value field
            // is hidden.
            Assert.Equal(new[] { "おにぎり", "お弁当", "栄養ドリンク", "お守り", "三号室の鍵" }, ShopNames());
            Assert.Equal("50 円", RowText("ShopButton(Clone)", 1, "Price"));
            Assert.Equal("30", RowText("ShopButton(Clone)", 1, "Value"));
            Assert.False(Row("ShopButton(Clone)", 4, "Value").activeSelf);
        }

        // Job 2: details and owned count, quantity, the total asked, then the purchase spends, adds, sounds and saves.
        [Fact]
        public void BuyingGoodsSpendsTheMoneyAddsTheGoodsAndSaves()
        {
            Room();
            Shop();
            // Two Plus clicks take the count from 1 to 3, for a total of 3 × 50 = 150. Money goes
            // from 1500 to 1350, and the 2 owned become 5.
            Click("ShopButton(Clone)#1", "Plus", "Plus");
            Assert.Equal("所持数: 2", Text("Shop/Confirm/Owned"));
            Assert.Equal("HPを30回復する", Text("Shop/Confirm/Detail/Viewport/Content/Text"));
            Assert.Equal("3", Text("Quantity/Number"));
            Click("Shop/Confirm/OK");
            Assert.Equal("おにぎりを3個購入しますか？\n合計金額: 150 円", Text("Shop/Purchase/Message"));
            Click("Shop/Purchase/OK");
            Assert.Equal(1350, Wallet.money);
            Assert.Equal(5, Owned(1001));
            Assert.Equal("レジ", LastSfx);
            Assert.Equal("おにぎり x3", Text("PurchaseDrop(Clone)/ItemText"));
            Assert.Contains("\"quantity\": 5", File.ReadAllText(Path.Combine(dataPath, "GoodsInventory.json")));
            Assert.False(Player.Find("Shop").transform.Find("Purchase").gameObject.activeSelf);
            // After the purchase the dialog is closed and the counter is back at 1.
            Assert.Equal(1, UnityEngine.Object.FindObjectOfType<ShopInventoryManager>().incrementDecrementController.GetCurrentValue());
        }

        // Job 3: the dialog names the total value; confirming adds it to the money, empties the items and refreshes both lists.
        [Fact]
        public void SellingAddsTheTotalValueAndEmptiesTheExchangeItems()
        {
            Room();
            Shop("TabSell");
            // Three herbs and one ore are listed. The sale of 60 gives 1500 + 60 = 1560, empties
            // the inventory and clears both lists.
            Assert.Contains("薬草 ×3", Text("SaleList/Viewport/Content/Titles"));
            Assert.Contains("鉄鉱石", Text("ItemList/Viewport/Content/Titles"));
            Click("SellButton");
            Assert.Equal("換金アイテムを\n60円\nで売却します", Text("SaleDialog/Message"));
            Assert.Equal("確認", Text("SaleDialog/OK/Label"));
            Click("SaleDialog/OK");
            Assert.Equal(1560, Wallet.money);
            Assert.Empty(Wallet.inventory);
            Player.Wait(0.6f);
            Assert.Equal("レジ", LastSfx);
            Assert.Equal("", Player.Find("SaleList/Viewport/Content/Titles").GetComponent<TMP_Text>().text);
            Assert.Equal("", Player.Find("ItemList/Viewport/Content/Titles").GetComponent<TMP_Text>().text);
            // Player.Find throws ArgumentException for a missing object, so this shows the dialog
            // was destroyed.
            Assert.Throws<ArgumentException>(() => Player.Find("SaleDialog"));
        }

        // Job 4: usable goods by id with counts, HP text and gauge; using heals and removes one; at full HP no effect.
        [Fact]
        public void TheBagHealsWithAGoodsItemAndSaysNoEffectAtFullHp()
        {
            // One 1002 is added beside the two 1001 held, so rows 1 and 2 are those goods.
            Room(() => Goods.AddGoods(1002, 1, Items));
            Bag();
            Assert.Equal("おにぎり", RowText("BagButton(Clone)", 1, "Name"));
            Assert.Equal("2", RowText("BagButton(Clone)", 1, "Quantity"));
            Assert.Equal("お弁当", RowText("BagButton(Clone)", 2, "Name"));
            Assert.Equal("HP: 60 / 100", Text("Bag/HP"));
            // The full gauge is 300 wide: 60/100 gives 180, and after the 30-point heal, 90/100
            // gives 270 on the Grace bar.
            Assert.Equal(180f, Player.Find("Bag/Gauge/Fill").GetComponent<RectTransform>().sizeDelta.x, 1);
            Click("BagButton(Clone)#1");
            Assert.Equal("おにぎり\nを使用しますか？", Text("Bag/Confirm/Message"));
            Click("Bag/Confirm/OK");
            Assert.Equal(90, Assets.Get<PlayerStatusData>().hp);
            Assert.Equal(1, Owned(1001));
            Assert.Equal("HP: 90 / 100", Text("Bag/HP"));
            Assert.Equal(270f, Player.Find("Bag/Gauge/Grace").GetComponent<RectTransform>().sizeDelta.x, 1);

            // At 100 HP the dialog says there is no effect; OK then closes it and keeps the count
            // at 1.
            Assets.Get<PlayerStatusData>().hp = 100;
            Click("BagButton(Clone)#1");
            Assert.Equal("使用しても\n効果がありません", Text("Bag/Confirm/Message"));
            Click("Bag/Confirm/OK");
            Assert.Equal(1, Owned(1001));
            Assert.False(Player.Find("Bag").transform.Find("Confirm").gameObject.activeSelf);
        }

        // Job 5: owned goods unlock gallery entries, flags and the room number; bought goods drop in merged rows.
        [Fact]
        public void OwnedGoodsUnlockEntriesFlagsAndRoomAndBoughtGoodsDropIn()
        {
            Room(() => { Goods.AddGoods(4001, 1, Items); Goods.AddGoods(4003, 1, Items); });
            // Owning 4001 and 4003 records three animation names, sets the Charm and Key flags,
            // and sets the room number to 4003.
            Assert.Equal(new[] { "Omamori", "Room3_1", "Room3_2" }, Assets.Get<CompletedAnimationsData>().GetCompletedAnimations());
            var flags = UnityEngine.Object.FindObjectOfType<MultiFlagItemChecker>();
            Assert.True(flags.GetFlagStatus("Charm") && flags.GetFlagStatus("Key"));
            Assert.Equal(4003, UnityEngine.Object.FindObjectOfType<RoomNumberSetter>().currentRoomNumber);

            var one = new GoodsInventory.InventoryGoodsData { id = 1001, name = "おにぎり", sprite = "onigiri", quantity = 1 };
            var two = new GoodsInventory.InventoryGoodsData { id = 1001, name = "おにぎり", sprite = "onigiri", quantity = 2 };
            var other = new GoodsInventory.InventoryGoodsData { id = 1002, name = "お弁当", sprite = "bento", quantity = 1 };
            // Entries with the same id are merged by adding quantities, so 1 + 2 shows x3, while a
            // total of 1 shows the name alone.
            UnityEngine.Object.FindObjectOfType<PurchaseItemDisplay>().ShowPurchasedItems(new() { one, two, other });
            Player.Frames(1);
            Assert.Equal(new[] { "おにぎり x3", "お弁当" }, Player.Find("Drop").GetComponentsInChildren<TMP_Text>().Select(t => t.text).ToArray());
            Assert.NotNull(Row("PurchaseDrop(Clone)", 1, "ItemIcon").GetComponent<Image>().sprite);
            Assert.True(Player.Find("Drop/BagIcon").activeSelf);
            // After 4.2 seconds the drop rows and the bag icon have been removed.
            Player.Wait(4.2f);
            Assert.Empty(Player.Find("Drop").GetComponentsInChildren<TMP_Text>());
            Assert.Throws<ArgumentException>(() => Player.Find("Drop/BagIcon"));
            Player.Do("scene Gallery");
            Player.Do("key DownArrow");
            Player.Do("key DownArrow");
            Assert.DoesNotContain("Grid/Omamori/ロック", Player.Show());
            Click("Grid/Omamori");
            // The owned goods unlocked its gallery entry, which opens with its caption.
            Assert.Contains("Stage/TextBox/Caption: Omamori", Player.Show());
        }

        [Fact]
        public void ShortMoneySaysSoAndTheConfirmOnlyCloses()
        {
            Room(() => Wallet.money = 100);
            Shop();
            // With 100 yen, row 2 at quantity 2 costs more than is held. Confirming only closes
            // the dialog; no money moves and no goods or sale sound follow.
            Click("ShopButton(Clone)#2", "Plus", "Shop/Confirm/OK");
            Assert.Equal("所持金が足りません", Text("Shop/Purchase/Message"));
            Click("Shop/Purchase/OK");
            Assert.Equal(100, Wallet.money);
            Assert.Equal(0, Owned(1002));
            Assert.NotEqual("レジ", LastSfx);
        }

        [Fact]
        public void QuantityStaysBetweenOneAndNinetyNineAndKeysAreBoughtSingly()
        {
            Room();
            Shop();
            // Minus at 1 stays at 1, and 100 Plus clicks stop at 99.
            Click("ShopButton(Clone)#1", "Minus");
            Assert.Equal("1", Text("Quantity/Number"));
            for (int i = 0; i < 100; i++) Click("Plus");
            Assert.Equal("99", Text("Quantity/Number"));
            Click("Shop/Confirm/Cancel");
            Assert.Throws<ArgumentException>(() => Player.Find("Shop/Confirm"));
            // Plus leaves row 5 at 1 and its total at 1000; cancelling keeps the money. Row 4
            // still counts up to 2.
            Click("ShopButton(Clone)#5", "Plus");
            Assert.Equal("1", Text("Quantity/Number"));
            Click("Shop/Confirm/OK");
            Assert.Equal("二号室の鍵を購入しますか？\n合計金額: 1000 円", Text("Shop/Purchase/Message"));
            Click("Shop/Purchase/Cancel");
            Assert.Equal(1500, Wallet.money);
            Click("ShopButton(Clone)#4", "Plus");
            Assert.Equal("2", Text("Quantity/Number"));
        }

        [Fact]
        public void ARaisedLevelRebuildsTheListWithOwnedKeysHiddenAndAnEventKeySetsItsEventWaiting()
        {
            // A second completed stage raises the level. Buying row 6 rebuilds the list at
            // shopLevelIndex 2 with that row gone.
            Room(() => { Assets.Get<WorldProgressData>().worlds[0].stages[1].isCompleted = true; Wallet.money = 5000; });
            Shop();
            Click("ShopButton(Clone)#6", "Shop/Confirm/OK", "Shop/Purchase/OK");
            var shop = UnityEngine.Object.FindObjectOfType<ShopInventoryManager>();
            Assert.Equal(2, shop.shopLevelIndex);
            Assert.Equal(new[] { "おにぎり", "お弁当", "栄養ドリンク", "お守り", "二号室の鍵", "四号室の鍵" }, ShopNames());
            bool bought = false;
            // Buying row 5 raises OnBuyEventItem, sets Event_Key waiting and adds goods 4002.
            shop.OnBuyEventItem += () => bought = true;
            Click("ShopButton(Clone)#5", "Shop/Confirm/OK", "Shop/Purchase/OK");
            Assert.True(bought && Assets.Get<EventManager>().IsEventWaiting("Event_Key"));
            Assert.Equal(1, Owned(4002));
        }

        [Fact]
        public void CancelOrEscapeClosesTheSaleWithoutSelling()
        {
            Room();
            Shop("TabSell");
            // Cancel and Escape both destroy the dialog, and the money and the two item kinds are
            // unchanged.
            Click("SellButton", "SaleDialog/Cancel");
            Assert.Throws<ArgumentException>(() => Player.Find("SaleDialog"));
            Click("SellButton");
            Player.Do("key Escape");
            Assert.Throws<ArgumentException>(() => Player.Find("SaleDialog"));
            Assert.Equal(1500, Wallet.money);
            Assert.Equal(2, Wallet.inventory.Count);
        }

        [Fact]
        public void HealingStopsAtTheMaximumAndSpecialGoodsShowInTheirSlots()
        {
            // From 90, the 30-point heal stops at 100. Slot 4001 shows 2 and is not interactable,
            // slot 4002 shows a name but no quantity, and slot 4003 is absent when not owned.
            Room(() => { Assets.Get<PlayerStatusData>().hp = 90; Goods.AddGoods(4001, 2, Items); Goods.AddGoods(4002, 1, Items); });
            Bag();
            Click("BagButton(Clone)", "Bag/Confirm/OK");
            Assert.Equal(100, Assets.Get<PlayerStatusData>().hp);
            Assert.Equal("2", Text("Canvas4001/Quantity"));
            Assert.False(Player.Find("Canvas4001").GetComponent<Button>().interactable);
            Assert.Equal("二号室の鍵", Text("Canvas4002/Name"));
            Assert.Throws<ArgumentException>(() => Player.Find("Canvas4002/Quantity"));
            Assert.Throws<ArgumentException>(() => Player.Find("Canvas4003"));
        }

        // Six kinds of goods (480 high) overflow the bag's 400-high list; after a use rebuilds it, the wheel still reaches the top.
        [Fact]
        public void ALongBagListScrollsBackToItsTopAfterAnItemIsUsed()
        {
            Room(() => { for (int id = 1004; id <= 1008; id++) Goods.goodsInventory.Add(new GoodsInventory.InventoryGoodsData { id = id, name = "薬", quantity = 1 }); });
            Bag();
            Click("BagButton(Clone)#1", "Bag/Confirm/OK");
            // verticalNormalizedPosition 1 is a ScrollRect's top, reached here by the wheel after
            // the rebuild.
            Player.Do("scroll 10");
            Assert.Equal(1f, Player.Find("Bag/List").GetComponent<ScrollRect>().verticalNormalizedPosition, 2);
        }

        // Nine goods (720 high) overflow the shop's 600-high list; a level raised while scrolled down still lets the list back to its top.
        [Fact]
        public void AShopListRebuiltWhileScrolledDownScrollsBackToItsTop()
        {
            Room(() =>
            {
                Assets.Get<WorldProgressData>().worlds[0].stages[1].isCompleted = true;
                Wallet.money = 5000;
                // Three more goods go into items 9 to 11 of every shop level after the first,
                // making the raised level's list nine rows.
                for (int id = 1004; id <= 1006; id++) Items.goods.Add(new PlayerItemData.GoodsData { id = id, name = "薬", price = 10 });
                foreach (var level in Items.shopLevel.Skip(1)) { level.item9 = 1004; level.item10 = 1005; level.item11 = 1006; }
            });
            Shop();
            // Dragging by 500 scrolls down before the purchase rebuilds the list. Dragging back by
            // -1000 must then reach the top.
            Player.Do("drag Shop/List 0 500");
            Click("ShopButton(Clone)#6", "Shop/Confirm/OK", "Shop/Purchase/OK");
            Player.Do("drag Shop/List 0 -1000");
            Assert.Equal(1f, Player.Find("Shop/List").GetComponent<ScrollRect>().verticalNormalizedPosition, 2);
        }
    }
}
