/*
 * Sets currentRoomNumber to the largest id from targetItemIds that is held with positive quantity.
 * The value is refreshed at Start and on every OnInventoryChanged event.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class RoomNumberSetter : MonoBehaviour
{
    [SerializeField]
    private GoodsInventory goodsInventory; // 参照するインベントリ
    [SerializeField]
    private List<int> targetItemIds; // ターゲットとなるアイテムIDのリスト
    public int currentRoomNumber = 0; // 現在の部屋番号


    private void Start()
    {
        // インベントリの変更イベントを登録
        if (goodsInventory != null)
        {
            goodsInventory.OnInventoryChanged += UpdateRoomNumber;
        }

        // 初回の部屋番号更新
        UpdateRoomNumber();
    }

    // 部屋番号を更新するメソッド
    private void UpdateRoomNumber()
    {
        if (goodsInventory == null) return;

        // インベントリから、targetItemIds リストに含まれるIDを探す
        var matchedItems = goodsInventory.goodsInventory
            .Where(item => targetItemIds.Contains(item.id) && item.quantity > 0)
            .ToList();

        // アイテムが見つかった場合、最も大きいIDを部屋番号に反映
        if (matchedItems.Count > 0)
        {
            // With targets [101, 102, 103] and only 101 and 102 held, the room number becomes 102.
            // The order of the target list does not matter.
            currentRoomNumber = matchedItems.Max(item => item.id); // 最大のIDを取得
            Debug.Log($"Room number set to {currentRoomNumber} based on the highest item ID from the target list.");
        }
        else
        {
            // When nothing matches, the previous number is kept rather than reset to 0.
            Debug.Log("No items with any of the target IDs found in inventory.");
        }
    }

    private void OnDestroy()
    {
        // イベント登録解除
        if (goodsInventory != null)
        {
            goodsInventory.OnInventoryChanged -= UpdateRoomNumber;
        }
    }
}
