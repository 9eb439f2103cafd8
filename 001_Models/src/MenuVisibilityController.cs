/*
 * Shows a menu panel together with a canvas, but only once a named event is completed. It
 * subscribes to the canvas controller's show and hide events, checks the event on each show, hides
 * the menu on every hide, and unsubscribes in OnDestroy.
 */
using UnityEngine;

public class MenuVisibilityController : MonoBehaviour
{
    public CanvasToggleController canvasToggleController;
    public GameObject menuPanel;
    public EventManager eventManager;
    public string requiredEventName;

    void Start()
    {
        if (canvasToggleController == null || menuPanel == null || eventManager == null)
        {
            Debug.LogError("CanvasToggleController, EventManager, or MenuPanel is not assigned.");
            // If any reference is missing, nothing is subscribed and the panel keeps its scene
            // state.
            return;
        }

        // On start the panel shows only if the canvas is visible and the event is completed, as on
        // every later show.
        menuPanel.SetActive(canvasToggleController.IsCanvasVisible() && eventManager.IsEventCompleted(requiredEventName));

        canvasToggleController.OnCanvasShow += OnCanvasShow;
        canvasToggleController.OnCanvasHide += HideMenu;
    }

    void OnCanvasShow()
    {
        // Checked on every show, so completing the event later makes the menu appear on the next
        // show.
        if (eventManager.IsEventCompleted(requiredEventName))
        {
            ShowMenu();
        }
        else
        {
            Debug.LogWarning($"Event '{requiredEventName}' is not completed or does not exist. Menu will not be shown.");
        }
        return;
    }

    void ShowMenu()
    {
        menuPanel.SetActive(true);
    }

    void HideMenu()
    {
        menuPanel.SetActive(false);
    }

    void OnDestroy()
    {
        if (canvasToggleController != null)
        {
            canvasToggleController.OnCanvasShow -= OnCanvasShow;
            canvasToggleController.OnCanvasHide -= HideMenu;
        }
    }
}
