/*
 * Asset-backed player inventory and balance: AddItem copies an entry's fields from the
 * PlayerItemData catalog, keeping one entry per id and stacking quantities, while RemoveItem drops
 * an entry once the amount taken reaches its count. Money changes raise OnMoneyChanged with the
 * new balance, and SellAllItems turns every entry's price times quantity into money and empties
 * the list.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "PlayerInventory", menuName = "ScriptableObjects/PlayerInventory", order = 1)]
public class PlayerInventory : ScriptableObject
{
    [System.Serializable]
    public class InventoryItemData
    {
        public int id;
        public string name;
        public string detail;
        public int price;
        public string prefab;
        public int quantity;
    }

    public List<InventoryItemData> inventory = new List<InventoryItemData>();
    public int money;
    public event System.Action<int> OnMoneyChanged;

    public void AddItem(int itemId, int quantity, PlayerItemData playerItemData)
    {
        // An id missing from ExchangeItem only logs an error; the inventory is left unchanged.
        var itemData = playerItemData.ExchangeItem.Find(item => item.id == itemId);
        if (itemData != null)
        {
            var existingItem = inventory.Find(item => item.id == itemId);
            if (existingItem != null)
            {
                existingItem.quantity += quantity;
            }
            else
            {
                inventory.Add(new InventoryItemData
                {
                    id = itemData.id,
                    name = itemData.name,
                    detail = itemData.detail,
                    price = itemData.price,
                    prefab = itemData.prefab,
                    quantity = quantity
                });
            }
            Debug.Log($"Added {quantity} of {itemData.name} to inventory.");
        }
        else
        {
            Debug.LogError($"Item with ID {itemId} not found in PlayerItemData.");
        }
    }

    public void RemoveItem(int itemId, int quantity)
    {
        var existingItem = inventory.Find(item => item.id == itemId);
        if (existingItem != null)
        {
            // The test is strictly greater: with 3 held, removing 2 leaves 1, while removing 3 or
            // 5 drops the whole entry.
            if (existingItem.quantity > quantity)
            {
                existingItem.quantity -= quantity;
            }
            else
            {
                inventory.Remove(existingItem);
            }
            Debug.Log($"Removed {quantity} of {existingItem.name} from inventory.");
        }
        else
        {
            Debug.LogError($"Item with ID {itemId} not found in inventory.");
        }
    }

    
    public void AddMoney(int amount)
    {
        money += amount;
        OnMoneyChanged?.Invoke(money);
        Debug.Log($"Added {amount} money. Current balance: {money}");
    }

    
    public void SpendMoney(int amount)
    {
        // A shortfall changes nothing and raises no event.
        if (money >= amount)
        {
            money -= amount;
            OnMoneyChanged?.Invoke(money);
            Debug.Log($"Spent {amount} money. Current balance: {money}");
        }
        else
        {
            Debug.LogError($"Not enough money to spend. Current balance: {money}, required: {amount}");
        }
    }

    // 판매 메서드
    public int SellAllItems()
    {
        int totalSellPrice = 0;

        foreach (var item in inventory)
        {
            // Value is price times quantity per entry: price 10 x3 plus price 4 x2 gives 38.
            int sellPrice = item.price * item.quantity;
            totalSellPrice += sellPrice;
        }

        // The total is credited through AddMoney before the list is cleared, so listeners get one
        // event with the new balance, even when an empty inventory sells for 0.
        AddMoney(totalSellPrice);
        inventory.Clear();

        Debug.Log($"All items sold for {totalSellPrice} money. Current balance: {money}");
        return totalSellPrice;
    }

    // 전체 판매 가격 계산 메서드
    public int GetTotalInventoryValue()
    {
        int totalValue = 0;

        foreach (var item in inventory)
        {
            // Same sum as SellAllItems, but the list and the balance are left as they are.
            int itemValue = item.price * item.quantity;
            totalValue += itemValue;
        }

        Debug.Log($"Total inventory value calculated: {totalValue} money");
        return totalValue;
    }
}
