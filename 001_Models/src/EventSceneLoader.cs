/*
 * Keeps one loader alive across scenes and turns waiting event flags into Fungus messages or a
 * switch to the Story scene. In Room, Open and Story it hooks the shop's buy event, so each
 * purchase checks the flags again. In Story, every waiting flag that is not on the exception list
 * is broadcast. Elsewhere only the first waiting flag is looked at: an excepted flag is broadcast
 * in place, and any other flag loads Story. Each broadcast flag is marked completed one second
 * later by a coroutine on this object.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using UnityEngine.SceneManagement;
using Fungus;

public class EventSceneLoader : MonoBehaviour
{
    public EventManager eventManager;
    public List<string> storySceneExceptionList;
    /// <summary>
    /// Set by the first loader to wake. Any later one destroys its own GameObject in Awake, so only
    /// the first keeps the sceneLoaded handler.
    /// </summary>
    private static EventSceneLoader instance;
    /// <summary>
    /// Scenes in which the loader acts. Names are compared exactly.
    /// </summary>
    private readonly List<string> validScenes = new List<string> { "Room", "Open" , "Story"};
    
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            
            DontDestroyOnLoad(gameObject); 
            SceneManager.sceneLoaded += OnSceneLoaded;
        }
        else
        {
            Destroy(gameObject);
        }
    }
    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // Set before the scene check, so Start skips its own pass even when the first scene is not
        // in the list.
        sceneLoadHandled = true;
        if (!validScenes.Contains(scene.name))
        {
            Debug.Log("EventSceneLoader is disabled in this scene: " + scene.name);
            return;
        }
        
        shopInventoryManager = FindObjectOfType<ShopInventoryManager>();
        if (shopInventoryManager != null)
        {
            // Removing before adding keeps a single subscription if the same shop is found again
            // on a later load.
            shopInventoryManager.OnBuyEventItem -= OnBuyEventItemHandler;
            shopInventoryManager.OnBuyEventItem += OnBuyEventItemHandler;
        }
        else
        {
            Debug.LogWarning("ShopInventoryManager がシーン内に見つかりませんでした。");
        }

        if (scene.name == "Story")
        {
            foreach (var eventFlag in eventManager.eventFlags)
            {
                // Flags on the exception list are skipped here. They are broadcast only from
                // CheckAndProcessEvent in the other scenes.
                if (eventFlag.isWaiting && !storySceneExceptionList.Contains(eventFlag.eventName))
                {
                    Fungus.Flowchart.BroadcastFungusMessage(eventFlag.eventName);
                    Debug.Log($"Message sent to Fungus Flowchart: {eventFlag.eventName}");

                    // The flag stays waiting during the one-second delay, so loading Story again
                    // within that time broadcasts it a second time.
                    StartCoroutine(CompleteEventWithDelay(eventFlag.eventName));
                }
            }
        }
        else
        {
            // Loading Story from here runs this handler again, this time through the Story branch.
            CheckAndProcessEvent();
        }
    }
    private ShopInventoryManager shopInventoryManager;
    private bool sceneLoadHandled;
    /// <summary>
    /// Covers the first scene only when sceneLoaded has not already been handled; it is raised after
    /// Awake and before Start.
    /// </summary>
    private void Start()
    {
        if (sceneLoadHandled) return;
        if (shopInventoryManager == null)
        {
            shopInventoryManager = FindObjectOfType<ShopInventoryManager>();
        }
        if (shopInventoryManager != null)
        {
            shopInventoryManager.OnBuyEventItem -= OnBuyEventItemHandler;
            shopInventoryManager.OnBuyEventItem += OnBuyEventItemHandler; 
        }
        else
        {
            Debug.LogWarning("ShopInventoryManager がシーン内に見つかりませんでした。");
        }
        
        CheckAndProcessEvent(); // 通常のイベント処理
    }

    private void OnBuyEventItemHandler()
    {
        Debug.Log("Event item bought. Checking for events...");
        CheckAndProcessEvent(); // イベントのチェックと処理
    }

    /// <summary>
    /// Overwritten by every CheckAndProcessEvent call, holding either the first waiting flag's name
    /// or null.
    /// </summary>
    public string waitingEventName;

    // イベントの待機状態をチェックし、処理する
    private void CheckAndProcessEvent()
    {
        // Checks the active scene rather than a scene passed in, so purchases made in other scenes
        // do nothing.
        if (!validScenes.Contains(SceneManager.GetActiveScene().name))
        {
            Debug.Log("EventSceneLoader is disabled in this scene.");
            return;
        }


        waitingEventName = null;

        // イベントの待機状態をチェック
        foreach (var eventFlag in eventManager.eventFlags)
        {
            // List order decides which flag is handled. Later waiting flags are left for a later
            // check.
            if (eventFlag.isWaiting)
            {
                waitingEventName = eventFlag.eventName;
                break;
            }
        }

        // 待機状態のイベントが見つかった場合
        if (!string.IsNullOrEmpty(waitingEventName))
        {
            if (storySceneExceptionList.Contains(waitingEventName))
            {
                Debug.Log($"Waiting event '{waitingEventName}' detected in current scene. Sending message to Fungus Flowchart.");
                Fungus.Flowchart.BroadcastFungusMessage(waitingEventName);
                Debug.Log($"Message sent to Fungus Flowchart: {waitingEventName}");

                StartCoroutine(CompleteEventWithDelay(waitingEventName));
            }
            else
            {
                Debug.Log("Waiting event detected: " + waitingEventName + ". Transitioning to Story scene.");
                // The flag is not completed here. The Story load broadcasts it and then completes
                // it.
                SceneManager.LoadScene("Story");
            }

        }
    }

    /// <summary>
    /// Runs on this persistent object, so the delay continues across a scene change unless the
    /// object is destroyed.
    /// </summary>
    private IEnumerator CompleteEventWithDelay(string eventName)
    {
        // 少し遅延してからイベントの完了を処理（1秒待機の例）
        yield return new WaitForSeconds(1f); // 1秒の遅延

        CompleteEvent(eventName);
    }

    // EventManagerのイベントをfalseにする
    private void CompleteEvent(string eventName)
    {
        // Sets both fields directly instead of going through EventManager.SetEventCompleted.
        EventManager.EventFlag eventFlag = eventManager.eventFlags.Find(e => e.eventName == eventName);
        if (eventFlag != null)
        {
            eventFlag.isWaiting = false;
            eventFlag.isCompleted = true;
            Debug.Log($"Event '{eventName}' marked as completed.");
        }
        else
        {
            Debug.LogWarning($"Event with name '{eventName}' not found in EventManager.");
        }
    }

    // OnDestroyメソッド: イベント登録を解除
    private void OnDestroy()
    {
        if (shopInventoryManager != null)
        {
            shopInventoryManager.OnBuyEventItem -= OnBuyEventItemHandler;
        }

        SceneManager.sceneLoaded -= OnSceneLoaded;
    }
}
