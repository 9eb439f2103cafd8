using UnityEngine;

/// <summary>
/// One weighted entry of an event list: the event object and its relative chance.
/// </summary>
[System.Serializable]
public class EventObjectData
{
    public GameObject eventObject;
    public float probability;
}
