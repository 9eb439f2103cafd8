/*
 * Marks an event as waiting by name or by index, but only for names listed in
 * predefinedEventNames. Any other input is logged and ignored.
 */
using System.Collections.Generic;
using UnityEngine;

public class EventStringChecker : MonoBehaviour
{
    public EventManager eventManager;
    public List<string> predefinedEventNames;


    public void CheckAndAddEvent(string eventName)
    {
        if (predefinedEventNames.Contains(eventName))
        {
            eventManager.AddOrSetEventWaiting(eventName);
            Debug.Log($"Event '{eventName}' was added or set to waiting state.");
        }
        else
        {
            Debug.LogWarning($"Event '{eventName}' does not match any predefined names."); 
        }
    }
    public void CheckAndAddEvent(int eventId)
    {
        // Index 0 maps to the first listed name. Negative or past-the-end indices are rejected
        // instead of throwing.
        if (eventId >= 0 && eventId < predefinedEventNames.Count)
        {
            string eventName = predefinedEventNames[eventId];
            eventManager.AddOrSetEventWaiting(eventName);
            Debug.Log($"Event '{eventName}' was added or set to waiting state by ID '{eventId}'.");
        }
        else
        {
            Debug.LogWarning($"Invalid event ID '{eventId}'.");
        }
    }
}
