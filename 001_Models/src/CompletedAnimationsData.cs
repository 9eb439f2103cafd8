using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 見終わったアニメーションの名前。同じ名前は一度だけ記録する
/// </summary>
[CreateAssetMenu(fileName = "CompletedAnimationsData", menuName = "ScriptableObjects/CompletedAnimationsData", order = 1)]
public class CompletedAnimationsData : ScriptableObject
{
    public List<string> completedAnimations = new List<string>();

    public void AddAnimation(string animationName)
    {
        // Names are compared exactly and case-sensitively, and the search is linear in the list
        // length.
        if (!completedAnimations.Contains(animationName))
        {
            completedAnimations.Add(animationName);
        }
    }

    public List<string> GetCompletedAnimations()
    {
        // Returns the stored list itself, so changes made by the caller change the asset.
        return completedAnimations;
    }

    public void PrintCompletedAnimations()
    {
        Debug.Log("Completed animations: " + string.Join(", ", completedAnimations));
    }
}
