/*
 * Opens the configured URL with the platform's default handler when the linked button is clicked,
 * and logs instead when the button or the URL is missing.
 */
using UnityEngine;
using UnityEngine.UI;

public class OpenLinkOnClick : MonoBehaviour
{
    public Button linkButton;
    public string url = "https://www.example.com"; 

    void Start()
    {
        // ボタンにリスナーを追加
        if (linkButton != null)
        {
            linkButton.onClick.AddListener(OpenLink);
        }
        else
        {
            Debug.LogError("LinkButton is not assigned!");
        }
    }

    // URLを開くメソッド
    void OpenLink()
    {
        // A null or empty url only logs a warning.
        if (!string.IsNullOrEmpty(url))
        {
            Application.OpenURL(url);  // URLをブラウザで開く
        }
        else
        {
            Debug.LogWarning("URL is empty or null.");
        }
    }
}
