/*
 * Gives every Button under this object, including inactive ones, a click sound by adding a
 * listener one frame after Start.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ButtonEventTrigger : MonoBehaviour
{
    void Start()
    {
        StartCoroutine(WaitAndAddListeners());
    }

    IEnumerator WaitAndAddListeners()
    {
        yield return null; // 1フレーム待機（ボタン生成後に実行される）

        // 非アクティブなボタンも取得
        Button[] buttons = GetComponentsInChildren<Button>(true);

        foreach (Button button in buttons)
        {
            // Each click plays the same sound effect whatever the button. Buttons created after
            // this single pass get no listener.
            button.onClick.AddListener(() => OnButtonClicked(button)); // ラムダ式でボタン情報を渡す
        }
    }

    // ボタンが押されたときに音を鳴らす処理
    void OnButtonClicked(Button button)
    {
        AudioManager.Instance.PlaySFX("Smartphone-ButtonClick");
    }
}
