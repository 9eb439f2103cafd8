using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 所持しているグッズ。変更のたびに OnInventoryChanged を呼ぶ
/// </summary>
[CreateAssetMenu(fileName = "GoodsInventory", menuName = "ScriptableObjects/GoodsInventory", order = 1)]
public class GoodsInventory : ScriptableObject
{
    [System.Serializable]
    public class InventoryGoodsData
    {
        public int id;
        public string name;
        public string detail;
        public int price;
        public string sprite;
        public int value1;
        public int value2;
        public int quantity;
    }

    public List<InventoryGoodsData> goodsInventory = new List<InventoryGoodsData>();
    public event System.Action OnInventoryChanged;

    /// <summary>
    /// Ids not present in goods are rejected with an error. A known id stacks onto its existing
    /// entry instead of adding a duplicate.
    /// </summary>
    public void AddGoods(int goodsId, int quantity, PlayerItemData playerItemData)
    {
        // The catalogue entry is looked up first, so unknown ids never reach the inventory.
        var goodsData = playerItemData.goods.Find(goods => goods.id == goodsId);
        if (goodsData == null)
        {
            Debug.LogError($"Goods with ID {goodsId} not found in PlayerItemData.");
            return;
        }

        var existingGoods = goodsInventory.Find(goods => goods.id == goodsId);
        if (existingGoods != null)
        {
            // Only quantity changes on a repeat add. Name, price and the other copied fields keep
            // the values from the first add.
            existingGoods.quantity += quantity;
        }
        else
        {
            // The catalogue fields are copied into a new entry rather than referenced.
            goodsInventory.Add(new InventoryGoodsData
            {
                id = goodsData.id,
                name = goodsData.name,
                detail = goodsData.detail,
                price = goodsData.price,
                sprite = goodsData.sprite,
                value1 = goodsData.value1,
                value2 = goodsData.value2,
                quantity = quantity
            });
        }
        Debug.Log($"Added {quantity} of {goodsData.name} to goods inventory.");
        // Raised only on success. Error paths return before this line and raise no event.
        OnInventoryChanged?.Invoke();
    }

    public void RemoveGoods(int goodsId, int quantity)
    {
        var existingGoods = goodsInventory.Find(goods => goods.id == goodsId);
        if (existingGoods == null)
        {
            Debug.LogError($"Goods with ID {goodsId} not found in goods inventory.");
            return;
        }

        // Asking for as many as are held, or more, removes the whole entry instead of leaving zero
        // or a negative count.
        if (existingGoods.quantity > quantity)
        {
            existingGoods.quantity -= quantity;
        }
        else
        {
            goodsInventory.Remove(existingGoods);
        }
        // existingGoods is still in scope after removal, so its name can be logged here.
        Debug.Log($"Removed {quantity} of {existingGoods.name} from goods inventory.");
        OnInventoryChanged?.Invoke();
    }
}
