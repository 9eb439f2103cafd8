using System.Collections.Generic;
using UnityEngine;
using VContainer;

/// <summary>
/// 撃破ごとにドロップを抽選して保持し、InsertHeldItemsIntoInventory でマップ用インベントリへ入れる
/// </summary>
public class ItemDropManager
{
    private readonly ItemAppearData _itemAppearData;
    private readonly DropTableManager _dropTableManager;
    private readonly PlayerInventoryManager _playerInventoryManager;
    /// <summary>
    /// Rolled ids build up across defeats until InsertHeldItemsIntoInventory empties the list.
    /// </summary>
    private readonly List<int> _heldItemIds = new List<int>();

    [Inject]
    public ItemDropManager(ItemAppearData itemAppearData, DropTableManager dropTableManager, PlayerInventoryManager playerInventoryManager)
    {
        _itemAppearData = itemAppearData;
        _dropTableManager = dropTableManager;
        _playerInventoryManager = playerInventoryManager;
    }

    // additionalDropCount はカード効果で増えるドロップ数
    public void OnEnemyDefeated(Enums.DifficultyLevel level, int additionalDropCount = 0)
    {
        // Example: baseDropCount 1 with two extra drops from cards gives 3 rolls. A level with no
        // candidates adds nothing.
        int count = _dropTableManager.baseDropCount + additionalDropCount;
        _heldItemIds.AddRange(_dropTableManager.RollDrops(_itemAppearData, level, count));
    }

    public void InsertHeldItemsIntoInventory()
    {
        foreach (var id in _heldItemIds)
        {
            // Each rolled id is added one at a time, so an id rolled twice makes two calls with
            // quantity 1.
            _playerInventoryManager.AddItemToInventory(id, 1);
        }
        Debug.Log($"Inserted {_heldItemIds.Count} dropped items into the map inventory.");
        // Cleared only after every id is inserted, so a second call does not insert the same drops
        // again.
        _heldItemIds.Clear();
    }
}
