using UnityEngine;

/// <summary>
/// Holds the ESC panel; the host object turns itself off once setup is done.
/// </summary>
public class EscPanelActive : MonoBehaviour
{

    [SerializeField] private GameObject escPanel;
    // Start is called before the first frame update
    void Start()
    {
        if(escPanel != null)
        {
            escPanel.SetActive(false);
        }
        else
        {
            Debug.LogError("ESC Panel is not assigned.");
        }
        // Switches off this object itself, not the panel.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// ESCパネルを表示する
    /// </summary>
    public void PushESCButton()
    {
        escPanel.SetActive(true);
    }

    /// <summary>
    /// ESCパネルを非表示にする
    /// </summary>
    public void CancelESCButton()
    {
        escPanel.SetActive(false);
    }

}
