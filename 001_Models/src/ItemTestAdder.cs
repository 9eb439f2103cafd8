/*
 * Test helper wiring two buttons to PlayerInventory.AddItem: one adds the configured id, the other
 * picks a random id among the ItemAppearData entries whose range covers the configured difficulty
 * level.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemTestAdder : MonoBehaviour
{
    public PlayerInventory playerInventory;
    public PlayerItemData playerItemData;
    public ItemAppearData itemAppearData;
    public int itemIdToAdd;
    public int quantityToAdd;
    public Enums.DifficultyLevel stageNumberToAdd;

    public Button addItemByIdButton; // id로 아이템 추가
    public Button addRandomItemByStageButton; // stage로 아이템 추가

    void Start()
    {
        if (addItemByIdButton != null)
        {
            // The lambdas read the fields at click time, so values changed in the Inspector while
            // running are used.
            addItemByIdButton.onClick.AddListener(() => AddItemById(itemIdToAdd, quantityToAdd));
        }

        if (addRandomItemByStageButton != null)
        {
            addRandomItemByStageButton.onClick.AddListener(() => AddRandomItemByStage(stageNumberToAdd, quantityToAdd));
        }
    }

    public void AddItemById(int itemId, int quantity)
    {
        playerInventory.AddItem(itemId, quantity, playerItemData);
    }

    public void AddRandomItemByStage(Enums.DifficultyLevel stageNumber, int quantity)
    {
        var availableItems = new System.Collections.Generic.List<ItemAppearData.AppearData>();

        foreach (var item in itemAppearData.appearData)
        {
            // Both bounds are inclusive: an entry whose start and end are the same level matches
            // only that level.
            if (item.start <= stageNumber && stageNumber <= item.end)
            {
                availableItems.Add(item);
            }
        }

        if (availableItems.Count > 0)
        {
            // The integer upper bound is exclusive, so every matching entry can be chosen with
            // equal chance.
            int randomIndex = UnityEngine.Random.Range(0, availableItems.Count);
            int randomItemId = availableItems[randomIndex].id;
            playerInventory.AddItem(randomItemId, quantity, playerItemData);
        }
        else
        {
            Debug.LogError($"No items available for stage {stageNumber}");
        }
    }
}
