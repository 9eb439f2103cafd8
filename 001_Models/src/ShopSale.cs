/*
 * Runs the shop's sell-all dialog. Start loads both scroll views, hides the dialog canvas and
 * wires each initial button to open it; opening records an action name and rebuilds the confirm
 * button's listeners. Confirming sells the whole inventory through PlayerInventory, waits half a
 * second, reloads both views and plays the register sound. Cancel, Escape and confirm itself all
 * reach HideCanvasAndReset.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using TMPro;

public class ShopSale : MonoBehaviour
{
    [Header("UI Elements")]
    public GameObject canvasObject;
    public TMP_Text messageText;
    public Button confirmButton;
    public Button cancelButton;
    public List<Button> initialButtons;
    public PlayerInventory inventory;
    public ScrollViewHandler shopscrollViewHandler;
    public ScrollViewHandler invscrollViewHandler;


    /// <summary>
    /// Holds "Action" plus the one-based button index; the switch in UpdateCanvasContent has only a
    /// default case, so every button currently yields the same sell prompt.
    /// </summary>
    private string currentAction;

    private void Start()
    {
        shopscrollViewHandler.LoadInventoryItems();
        invscrollViewHandler.LoadInventoryItems();
        // 初期状態でキャンバスを非表示にする
        canvasObject.SetActive(false);

        // 初期ボタンにイベントリスナーを設定
        foreach (var button in initialButtons)
        {
            button.onClick.AddListener(() => OnInitialButtonPressed(button));
        }

        // キャンセルボタンのイベントリスナーを設定
        cancelButton.onClick.AddListener(HideCanvasAndReset);
    }

    private void OnInitialButtonPressed(Button clickedButton)
    {
        // クリックされたボタンのインデックスを取得
        int buttonIndex = initialButtons.IndexOf(clickedButton);

        // The second button gives "Action2"; a button not in the list gives "Action0".
        currentAction = "Action" + (buttonIndex + 1);

        // キャンバスを表示
        canvasObject.SetActive(true);
        UpdateCanvasContent();
    }

    private void Update()
    {
        // Escapeキーが押されたらキャンバスを閉じて初期状態に戻す
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            HideCanvasAndReset();
        }
    }

    private void UpdateCanvasContent()
    {
        // Confirmボタンのリスナーをクリアして再設定
        confirmButton.onClick.RemoveAllListeners();

        // The listeners were cleared just above, so reopening the dialog does not stack duplicate
        // confirm handlers.
        switch (currentAction)
        {
            default:
                // 初期状態のデフォルトアクション
                messageText.text = "換金アイテムを\n" + inventory.GetTotalInventoryValue() + "円\nで売却します";
                confirmButton.GetComponentInChildren<TMP_Text>().text = "確認";
                // Both confirm listeners run on the same click, so HideCanvasAndReset closes the
                // canvas at once and the coroutine finishes the sale after its half-second wait.
                confirmButton.onClick.AddListener(() => StartCoroutine(PerformDefaultAction()));
                break;
        }
        // コンファームした後にキャンバスを閉じて初期状態に戻る
        confirmButton.onClick.AddListener(HideCanvasAndReset);
    }
    // 初期ボタンのタッチ可能状態を設定するメソッド
    public void SetInitialButtonsInteractable(bool interactable)
    {
        foreach (var button in initialButtons)
        {
            button.interactable = interactable;
        }
    }

    private IEnumerator PerformDefaultAction()
    {
        if (inventory != null)
        {
            int totalSaleAmount = inventory.SellAllItems();
            Debug.Log($"Default action confirmed! Total sale amount: {totalSaleAmount} 円");
            yield return new WaitForSeconds(0.5f);
            // 更新処理を表示し直す
            shopscrollViewHandler.LoadInventoryItems();
            invscrollViewHandler.LoadInventoryItems();
            // AudioManagerを使用してSEを再生
            AudioManager.Instance.PlaySFX("レジ");
            HideCanvasAndReset();
        }
        else
        {
            Debug.LogError("インベントリが設定されていません。");
        }
    }

    public void HideCanvasAndReset()
    {
        // Reloads both views on every call, so cancelling also refreshes the lists.
        shopscrollViewHandler.LoadInventoryItems();
        invscrollViewHandler.LoadInventoryItems();
        canvasObject.SetActive(false);
        currentAction = null;
    }
}
