using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// シチュエーションごとの回数
/// </summary>
[CreateAssetMenu(fileName = "SituationTracker", menuName = "ScriptableObjects/SituationTracker", order = 1)]
public class SituationTracker : ScriptableObject
{
    [System.Serializable]
    public class Situation
    {
        public string title;
        public int count;
    }

    public List<Situation> situations = new List<Situation>();

    public void AddOrIncrementSituation(string title)
    {
        // Titles are matched exactly. The first occurrence starts the count at 1.
        var situation = situations.Find(s => s.title == title);
        if (situation != null)
        {
            situation.count++;
        }
        else
        {
            situations.Add(new Situation { title = title, count = 1 });
        }
    }
}
