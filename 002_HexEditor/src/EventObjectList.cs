/*
 * Named, serializable list of event entries; EventProbabilityManager looks lists up by listName.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class EventObjectList
{
    public string listName;
    public List<EventObjectData> eventObjectList = new List<EventObjectData>();
}
