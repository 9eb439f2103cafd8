/*
 * Fills one shop entry from a GoodsData: its name, its price in yen, an optional value1 label and
 * a sprite loaded from Resources/Sprites. The data is kept so GetGoodsId can report which goods
 * the button stands for, and the click handler only logs.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ShopButtonController : MonoBehaviour
{
    public TMP_Text itemNameText;  // アイテム名を表示するテキスト
    public TMP_Text itemPriceText; // アイテムの値段を表示するテキスト
    public Image itemImage;        // アイテムの画像を表示するイメージ
    public Button itemButton;      // ボタンのクリックイベントを扱う
    public TMP_Text value1Text;   // 値を表示するテキスト

    private PlayerItemData.GoodsData associatedGoodsData;  // ボタンに対応するデータ

    // ボタンのセットアップ
    public void SetupButton(PlayerItemData.GoodsData goodsData)
    {
        associatedGoodsData = goodsData;  // goodsDataを保存

        // アイテム情報を設定
        itemNameText.text = goodsData.name;  // アイテム名
        // A price of 300 shows as "300 円".
        itemPriceText.text = goodsData.price.ToString() + " 円";  // 値段

        // value1が0の場合はオブジェクトを非アクティブにし、0以外の場合はアクティブにして値をセット
        if (goodsData.value1 == 0)
        {
            // Hidden rather than showing 0; a later call with a nonzero value shows it again.
            value1Text.gameObject.SetActive(false);
        }
        else
        {
            value1Text.gameObject.SetActive(true);
            value1Text.text = $"{goodsData.value1}";
        }

        // 指定したスプライトを読み込み、itemImage.spriteに設定
        Sprite loadedSprite = Resources.Load<Sprite>("Sprites/" + goodsData.sprite);
        // If the sprite is missing, the previous image stays, which matters when a button is set
        // up again.
        if (loadedSprite != null)
        {
            itemImage.sprite = loadedSprite;  // アイテムの画像を設定
        }
        else
        {
            Debug.LogWarning("スプライト " + goodsData.sprite + " が見つかりません。Resources/Sprites フォルダに存在しない可能性があります。");
        }

        // ボタンのクリックイベントを追加
        itemButton.onClick.RemoveAllListeners();  // 既存のリスナーを削除
        // Listeners are cleared first so that a reused button fires one handler, not one per
        // setup.
        itemButton.onClick.AddListener(() => OnButtonClick(goodsData));  // クリック時の処理
    }

    // ボタンがクリックされたときの処理
    void OnButtonClick(PlayerItemData.GoodsData goodsData)
    {
        Debug.Log($"{goodsData.name} がクリックされました。価格: {goodsData.price} 円");
    }

    // GoodsIdを取得するメソッド
    public int GetGoodsId()
    {
        if (associatedGoodsData == null)
        {
            return -1; // 無効なIDを返す
        }
        return associatedGoodsData.id;
    }
}
