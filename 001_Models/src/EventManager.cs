/*
 * Stores named event flags in an asset, each with a waiting and a completed state, and shares them
 * with every component that references the same asset. Names are matched exactly with List.Find,
 * so the first entry with a given name wins. A flag normally goes from absent to waiting to
 * completed. A completed flag cannot return to waiting until ResetEvents clears both states or
 * ClearAllEvents removes the entries.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "EventManager", menuName = "Game/EventManager", order = 1)]
public class EventManager : ScriptableObject
{
    [System.Serializable]
    public class EventFlag
    {
        public string eventName;
        public bool isWaiting;
        public bool isCompleted;

        public EventFlag(string name, bool waiting, bool completed)
        {
            eventName = name;
            isWaiting = waiting;
            isCompleted = completed;
        }
        
        public void Reset()
        {
            isWaiting = false;
            isCompleted = false;
        }
    }

    public List<EventFlag> eventFlags = new List<EventFlag>();

    /// <summary>
    /// A new name is added already waiting. An existing completed flag is left unchanged and a
    /// warning is logged.
    /// </summary>
    public void AddOrSetEventWaiting(string eventName)
    {
        EventFlag existingEvent = eventFlags.Find(e => e.eventName == eventName);

        if (existingEvent != null)
        {
            if (existingEvent.isCompleted)
            {
                Debug.LogWarning($"Event '{eventName}' is already completed and cannot be set to waiting.");
                return;
            }

            existingEvent.isWaiting = true;
        }
        else
        {
            eventFlags.Add(new EventFlag(eventName, true, false));
            Debug.Log($"New event '{eventName}' added and set to waiting.");
        }
    }

    /// <summary>
    /// Passing false clears only isCompleted and leaves isWaiting as it was. Passing true also
    /// clears isWaiting. Unknown names are not added.
    /// </summary>
    public void SetEventCompleted(string eventName, bool isCompleted)
    {
        EventFlag eventFlag = eventFlags.Find(e => e.eventName == eventName);
        if (eventFlag != null)
        {
            eventFlag.isCompleted = isCompleted;
            if (isCompleted)
            {
                eventFlag.isWaiting = false;
            }
        }
        else
        {
            Debug.LogWarning($"Event '{eventName}' not found.");
        }
    }

    /// <summary>
    /// An unknown name reads as false rather than failing.
    /// </summary>
    public bool IsEventWaiting(string eventName)
    {
        EventFlag eventFlag = eventFlags.Find(e => e.eventName == eventName);
        return eventFlag != null && eventFlag.isWaiting;
    }

    public bool IsEventCompleted(string eventName)
    {
        EventFlag eventFlag = eventFlags.Find(e => e.eventName == eventName);
        return eventFlag != null && eventFlag.isCompleted;
    }

    /// <summary>
    /// Keeps the entries and their names, unlike ClearAllEvents.
    /// </summary>
    public void ResetEvents()
    {
        foreach (var eventFlag in eventFlags)
        {
            eventFlag.Reset();
        }
        Debug.Log("All events have been reset.");
    }

    public void ClearAllEvents()
    {
        eventFlags.Clear();
        Debug.Log("All events have been cleared.");
    }
}
