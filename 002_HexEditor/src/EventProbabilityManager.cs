/*
 * Picks an event GameObject from a named list at random, weighting each entry by its probability
 * value against the sum of all entries in that list.
 */
using UnityEngine;
using System.Collections.Generic;

public class EventProbabilityManager : MonoBehaviour
{
    public List<EventObjectList> eventObjectLists = new List<EventObjectList>();

    // 特定のイベントオブジェクトリストからランダムにイベントを取得する
    public GameObject GetRandomEventObject(string listName)
    {
        EventObjectList eventList = eventObjectLists.Find(list => list.listName == listName);
        if (eventList == null)
        {
            return null;
        }

        // 個々の確率に基づいてイベントを選択
        float totalProbability = 0f;
        foreach (var eventData in eventList.eventObjectList)
        {
            totalProbability += eventData.probability;
        }

        float randomValue = Random.value * totalProbability;
        if (randomValue >= totalProbability) randomValue = 0f; // Random.value can be exactly 1

        // Walks cumulative ranges: with weights 1 and 3 the total is 4, and a roll of 2.5 fails
        // the first entry (2.5 is not below 1), drops to 1.5 and picks the second.
        foreach (var eventData in eventList.eventObjectList)
        {
            if (randomValue < eventData.probability)
            {
                return eventData.eventObject;
            }
            randomValue -= eventData.probability;
        }

        // Reached when the list is empty or its weights sum to zero, because a roll of 0 is never
        // below a weight of 0.
        return null;
    }
}
