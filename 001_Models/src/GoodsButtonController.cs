/*
 * Fills one goods button from an inventory record: the name, the quantity, an optional value, and
 * a sprite loaded by name from Resources. It then rewires the button's click so it logs that item.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GoodsButtonController : MonoBehaviour
{
    public TMP_Text itemNameText; // アイテム名用テキスト
    public Image itemImage;              // アイテム画像用イメージ
    public Button itemButton;            // アイテム選択用ボタン
    public TMP_Text quantityText; // アイテムの数量表示用テキスト
    public TMP_Text value1Text; // アイテムの値表示用テキスト

    public void SetupButton(GoodsInventory.InventoryGoodsData goodsData)
    {
        // UIにアイテム情報を表示
        itemNameText.text = goodsData.name;
        quantityText.text = $"{goodsData.quantity}";
        // A value1 of 0 hides the value text instead of showing 0; any other number, negatives
        // included, is shown.
        if (goodsData.value1 == 0)
        {
            value1Text.gameObject.SetActive(false);
        }
        else
        {
            value1Text.gameObject.SetActive(true);
            value1Text.text = $"{goodsData.value1}";
        }

        // Resourcesフォルダからスプライトを読み込む
        Sprite itemSprite = Resources.Load<Sprite>("Sprites/" + goodsData.sprite);
        if (itemSprite != null)
        {
            itemImage.sprite = itemSprite;
        }
        else
        {
            Debug.LogWarning("スプライト " + (goodsData.sprite + " が見つかりません。") + "Resources/Sprites フォルダに存在しない可能性があります。");
        }

        // ボタンのクリック時の処理を設定
        itemButton.onClick.RemoveAllListeners();
        itemButton.onClick.AddListener(() => OnButtonClick(goodsData));
    }

    private void OnButtonClick(GoodsInventory.InventoryGoodsData goodsData)
    {
        // ボタンがクリックされたときの処理
        Debug.Log(goodsData.name + " がクリックされました。");
    }
}
