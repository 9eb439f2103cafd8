/*
 * Edits the MapInventory asset through an id-keyed lookup built from PlayerItemData.ExchangeItem
 * in Awake, so AddItemToInventory relies on Awake having run. Items stack by id and are removed
 * once their quantity drops to zero or below. The money methods change MapInventory.money
 * directly, so PlayerInventory.OnMoneyChanged is not raised by them.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerInventoryManager : MonoBehaviour
{
    public PlayerItemData playerItemData;
    public PlayerInventory MapInventory;  // ScriptableObject로 인벤토리 관리
    public PlayerInventory playerInventory;
    private Dictionary<int, PlayerItemData.ItemData> itemDictionary;

    void Awake()
    {
        // 아이템 데이터에서 id를 key로 하는 딕션너리 생성
        itemDictionary = new Dictionary<int, PlayerItemData.ItemData>();
        foreach (var item in playerItemData.ExchangeItem)
        {
            // Indexer assignment lets a repeated id overwrite the earlier row, so the last catalog
            // entry for an id wins.
            itemDictionary[item.id] = item;
        }
    }

    // 인벤토리에 아이템 추가
    public void AddItemToInventory(int itemId, int quantity = 1)
    {
        if (itemDictionary.ContainsKey(itemId))
        {
            var itemData = itemDictionary[itemId];
            var existingItem = MapInventory.inventory.Find(item => item.id == itemId);

            if (existingItem != null)
            {
                existingItem.quantity += quantity;
                Debug.Log($"Item quantity updated: {itemData.name}, New Quantity: {existingItem.quantity}");
            }
            else
            {
                // New entries take the catalog field values at the time of adding; later edits to
                // the catalog row do not change them.
                var newItem = new PlayerInventory.InventoryItemData
                {
                    id = itemData.id,
                    name = itemData.name,
                    detail = itemData.detail,
                    price = itemData.price,
                    prefab = itemData.prefab,
                    quantity = quantity
                };
                MapInventory.inventory.Add(newItem);
                Debug.Log($"Item added to inventory: {itemData.name}, Quantity: {quantity}");
            }
        }
        else
        {
            Debug.LogWarning($"Item ID {itemId} does not exist in item data.");
        }
    }

    // 인벤토리에서 아이템 제거
    public void RemoveItemFromInventory(int itemId, int quantity = 1)
    {
        var existingItem = MapInventory.inventory.Find(item => item.id == itemId);

        if (existingItem != null)
        {
            // Subtracts first, then removes at zero or below: with 3 held, removing 3 drops the
            // entry, removing 2 leaves 1.
            existingItem.quantity -= quantity;
            if (existingItem.quantity <= 0)
            {
                MapInventory.inventory.Remove(existingItem);
                Debug.Log($"Item removed from inventory: {existingItem.name}");
            }
            else
            {
                Debug.Log($"Item quantity updated: {existingItem.name}, New Quantity: {existingItem.quantity}");
            }
        }
        else
        {
            Debug.LogWarning($"Item ID {itemId} not found in inventory.");
        }
    }

    // 아이템이 인벤토리에 있는지 확인
    public bool IsItemInInventory(int itemId)
    {
        return MapInventory.inventory.Exists(item => item.id == itemId);
    }

    // 특정 아이템 정보 가져오기
    public PlayerInventory.InventoryItemData GetItemFromInventory(int itemId)
    {
        // Returns null when no entry has that id.
        return MapInventory.inventory.Find(item => item.id == itemId);
    }

    // 화폐 추가
    public void AddMoney(int amount)
    {
        MapInventory.money += amount;
        Debug.Log($"Money added: {amount}, New Balance: {MapInventory.money}");
    }

    // 화폐 소비
    public bool SpendMoney(int amount)
    {
        // Returns false and leaves the balance as is when it would go below zero; spending exactly
        // the balance leaves 0.
        if (MapInventory.money >= amount)
        {
            MapInventory.money -= amount;
            Debug.Log($"Money spent: {amount}, New Balance: {MapInventory.money}");
            return true;
        }
        else
        {
            Debug.LogWarning("Not enough money to spend.");
            return false;
        }
    }

    // 화폐 정보 가져오기
    public int GetMoney()
    {
        return MapInventory.money;
    }
}
