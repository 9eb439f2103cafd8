/*
 * At start, unlocks animations for owned goods. For each ID-to-animations mapping it looks up the
 * goods in GoodsInventory. When that item's quantity is above zero, it adds every listed animation
 * name to CompletedAnimationsData, and at the end it prints the resulting list.
 */
using System.Collections.Generic;
using UnityEngine;

public class InventoryAnimationInitializer : MonoBehaviour
{
    [Header("Scriptable Objects")]
    [Tooltip("参照する GoodsInventory ScriptableObject")]
    public GoodsInventory goodsInventory;
    [Tooltip("参照する CompletedAnimationsData ScriptableObject")]
    public CompletedAnimationsData completedAnimationsData;

    [Header("IDとアニメーションのマッピング")]
    [Tooltip("特定の ID と対応するアニメーション名のリストを設定します")]
    public List<ItemAnimationMapping> itemAnimationMappings = new List<ItemAnimationMapping>();

    /// <summary>
    /// One inspector row: a goods ID and the animation names that owning it unlocks.
    /// </summary>
    [System.Serializable]
    public class ItemAnimationMapping
    {
        [Tooltip("チェックするアイテムの ID")]
        public int goodsId;

        [Tooltip("追加するアニメーション名のリスト")]
        public List<string> animationsToAdd = new List<string>();
    }

    void Start()
    {
        if (goodsInventory == null)
        {
            Debug.LogError("GoodsInventory が設定されていません。");
            // A missing asset stops the whole pass before any mapping is read.
            return;
        }

        if (completedAnimationsData == null)
        {
            Debug.LogError("CompletedAnimationsData が設定されていません。");
            return;
        }

        foreach (var mapping in itemAnimationMappings)
        {
            // インベントリから該当の goodsId を持つグッズを検索
            var goods = goodsInventory.goodsInventory.Find(g => g.id == mapping.goodsId);

            // A missing item and an item with quantity 0 are treated alike and are only logged.
            if (goods != null && goods.quantity > 0)
            {
                Debug.Log($"ID {mapping.goodsId} のアイテム '{goods.name}' がインベントリに存在します。アニメーションを追加します。");

                foreach (string animationId in mapping.animationsToAdd)
                {
                    completedAnimationsData.AddAnimation(animationId);
                }
            }
            else
            {
                Debug.Log($"ID {mapping.goodsId} のアイテムはインベントリに存在しません。");
            }
        }

        // 確認のためリストを印刷
        completedAnimationsData.PrintCompletedAnimations();
    }
}
