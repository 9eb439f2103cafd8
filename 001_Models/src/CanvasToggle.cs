/*
 * Hides the target canvas when the scene starts and wires the button so each click flips the
 * canvas between shown and hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasToggle : MonoBehaviour
{
    public GameObject targetCanvas; // 表示/非表示にしたいCanvas
    public Button toggleButton;     // ボタンをアタッチ

    void Start()
    {
        // 最初にCanvasを非表示にしておく
        if (targetCanvas != null)
        {
            targetCanvas.gameObject.SetActive(false);
        }

        // ボタンにクリックイベントを追加
        if (toggleButton != null)
        {
            toggleButton.onClick.AddListener(ToggleCanvas);
        }
    }

    void ToggleCanvas()
    {
        if (targetCanvas != null)
        {
            // Canvasの表示状態を切り替え
            bool isActive = targetCanvas.gameObject.activeSelf;
            // The flip reads activeSelf, the object's own flag, so it still alternates correctly
            // when a parent object is inactive.
            targetCanvas.gameObject.SetActive(!isActive);
        }
    }
}
