/*
 * When a cut-in finishes, the first waiting tutorial is shown and its event is marked completed on
 * the EventManager. Every reference comes from the Inspector, not from injection.
 */
using UnityEngine;

public class TutorialController : MonoBehaviour
{
    [SerializeField]
    private EventManager eventManager;

    [SerializeField]
    private TutorialView tutorialView;

    [SerializeField]
    private CutInView cutInView;

    [SerializeField]
    private TutorialEvent[] tutorialEvents;

    private void Start()
    {
        if (cutInView != null)
        {
            // The handler is subscribed only when CutInView is assigned, so without it no tutorial
            // is ever shown.
            cutInView.OnCutInEnd += OnCutInEnd;
        }
        else
        {
            Debug.LogError("CutInView is not assigned.");
        }
    }

    private void OnCutInEnd()
    {
        // Array order sets priority. The return below means each cut-in end shows at most one
        // tutorial.
        foreach (var tutorialEvent in tutorialEvents)
        {
            if (eventManager.IsEventWaiting(tutorialEvent.eventName))
            {
                // The page list is set before the view is activated, so the view becomes visible
                // with the chosen pages.
                tutorialView.SetTutorialPageList(tutorialEvent.tutorialPageListIndex);
                tutorialView.gameObject.SetActive(true);
                eventManager.SetEventCompleted(tutorialEvent.eventName, true);
                Debug.Log($"Tutorial for event '{tutorialEvent.eventName}' displayed and marked as completed.");
                return;
            }
        }
        Debug.Log("No waiting tutorial events. Tutorial not displayed.");
    }

    [System.Serializable]
    public class TutorialEvent
    {
        public string eventName;
        public int tutorialPageListIndex;
    }
}
