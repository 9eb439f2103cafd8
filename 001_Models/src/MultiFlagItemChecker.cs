/*
 * Keeps a set of named boolean flags in step with a GoodsInventory. A flag is active while the
 * inventory holds at least one item with positive quantity whose id is in that flag's list. The
 * flags are recalculated once at Start and again on every OnInventoryChanged event, and the
 * subscription is removed in OnDestroy. Other code reads the results by name or as the whole list.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class MultiFlagItemChecker : MonoBehaviour
{
    [System.Serializable]
    public class ItemFlag
    {
        public string flagName; // フラグ名
        public List<int> associatedItemIds; // 関連付けられたアイテムIDのリスト
        public bool isActive = false; // フラグの状態
    }

    [SerializeField]
    private GoodsInventory goodsInventory; // 参照するインベントリ
    [SerializeField]
    private List<ItemFlag> itemFlags; // 複数のフラグを管理するリスト

    private void Start()
    {
        // インベントリの変更イベントを登録
        if (goodsInventory != null)
        {
            goodsInventory.OnInventoryChanged += UpdateFlagStatus;
        }

        // 初回の状態更新
        UpdateFlagStatus();
    }

    // インベントリの状態を監視して全フラグを更新
    private void UpdateFlagStatus()
    {
        if (goodsInventory == null) return;

        // Every flag is recomputed on each change. With ids [3, 7] and only item 7 held at
        // quantity 0, the flag becomes false.
        foreach (var itemFlag in itemFlags)
        {
            // 該当するアイテムIDを持つアイテムを検索
            var matchedItems = goodsInventory.goodsInventory
                .Where(item => itemFlag.associatedItemIds.Contains(item.id) && item.quantity > 0)
                .ToList();

            // フラグの状態を更新
            itemFlag.isActive = matchedItems.Count > 0;

            Debug.Log($"Flag '{itemFlag.flagName}' set to {itemFlag.isActive} based on the item possession.");
        }
    }

    // フラグの状態を外部から取得するメソッド
    public bool GetFlagStatus(string flagName)
    {
        // Uses the first flag with a matching name. Unknown names return false with a warning, so
        // callers cannot tell a missing flag from an inactive one.
        var flag = itemFlags.FirstOrDefault(f => f.flagName == flagName);
        if (flag != null)
        {
            return flag.isActive;
        }

        Debug.LogWarning($"Flag with name '{flagName}' not found.");
        return false; // フラグが見つからない場合のデフォルト値
    }

    // すべてのフラグの状態を取得するメソッド
    public List<ItemFlag> GetAllFlagStatuses()
    {
        // Returns the live list, so callers see later updates and can also change it.
        return itemFlags;
    }

    private void OnDestroy()
    {
        // イベント登録解除
        if (goodsInventory != null)
        {
            goodsInventory.OnInventoryChanged -= UpdateFlagStatus;
        }
    }
}
