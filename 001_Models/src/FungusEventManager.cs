/*
 * Relays the player's named event start and end notifications to a Fungus Flowchart as messages,
 * so flowchart blocks listening for those names can run. The subscriptions are made in Start, so
 * roomPlayerMovement and flowchart must be assigned by then.
 */
using UnityEngine;
using Fungus;

public class FungusEventManager : MonoBehaviour
{
    public FadeInOut fadeInOut;
    public RoomPlayerMovement roomPlayerMovement;
    public Flowchart flowchart; // Flowchartコンポーネントの参照
    public EventManager eventFlags;
    public AffinityData affinityData;

    private void Start()
    {
        // RoomPlayerMovementのOnEventStartWithNameイベントを受け取る
        roomPlayerMovement.OnEventStartWithName += eventName => { HandleOnEventStart(eventName); };
        roomPlayerMovement.OnEventEndWithName += eventName => { HandleOnEventEnd(eventName); };
    }

    private void HandleOnEventStart(string eventname)
    {

        // Every event start sends EventCheck first, then the event's own name.
        flowchart.SendFungusMessage("EventCheck"); // メッセージのみ送信
        
        flowchart.SendFungusMessage(eventname); // メッセージのみ送信
        Debug.LogError($"Fungusにランダムメッセージを送信: {eventname}");
    }
    private void HandleOnEventEnd(string eventname)
    {
        flowchart.SendFungusMessage(eventname);
        Debug.Log($"Fungusにランダムメッセージ送信: {eventname}");
    }
    private bool ShouldSendMessage(string eventName)
    {
        return true;
    }

    private void AnimComplete(int affinity)
    {
        affinityData.IncreaseAffinity(affinity);
    }
}
