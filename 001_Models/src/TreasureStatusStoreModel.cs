/*
 * Keeps the time and miss limits for each treasure difficulty, built from ActorData.treasures. The
 * constructor fills a dictionary from the list, ResetTreasureStatus rebuilds one entry from the
 * list, and GetTreasureStatus reads the current entry. Both lookups log an error and return null
 * for an unknown difficulty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TreasureStatusStoreModel : MonoBehaviour
{
    /// <summary>
    /// Source data that ResetTreasureStatus reads again on each reset.
    /// </summary>
    private readonly List<ActorData.TreasureData> _treasureDataList;
    /// <summary>
    /// Current per-difficulty limits, keyed by the treasure's id.
    /// </summary>
    private Dictionary<Enums.DifficultyLevel, TreasureStatus> _currentTreasureStatuses = new Dictionary<Enums.DifficultyLevel, TreasureStatus>();

    public event Action<TreasureStatus> OnTreasureStatusChanged;
    public event Action<int, Enums.DifficultyLevel> OnTreasureOpen;

    [System.Serializable]
    public class TreasureStatus
    {
        public Enums.DifficultyLevel id;     // TreasureData.id
        public float timelimit;              // TreasureData.timelimit
        public int misslimit;                // TreasureData.misslimit
    }

    public TreasureStatusStoreModel(ActorData actorData)
    {
        _treasureDataList = actorData.treasures;

        // 各宝箱の初期ステータスを設定
        foreach (var treasureData in _treasureDataList)
        {
            var initialStatus = new TreasureStatus
            {
                id = treasureData.id,
                timelimit = treasureData.timelimit,
                misslimit = treasureData.misslimit
            };

            // The indexer overwrites, so if two treasures share an id, the later one in the list
            // wins here.
            _currentTreasureStatuses[treasureData.id] = initialStatus;
        }
    }

    public TreasureStatus GetTreasureStatus(Enums.DifficultyLevel difficultyLevel)
    {
        // A missing difficulty logs an error and yields null rather than throwing.
        if (!_currentTreasureStatuses.ContainsKey(difficultyLevel))
        {
            Debug.LogError($"No treasure status found with ID {difficultyLevel}");
            return null;
        }

        return _currentTreasureStatuses[difficultyLevel];
    }

    public TreasureStatus ResetTreasureStatus(Enums.DifficultyLevel difficultyLevel)
    {
        // Find returns the first match. With duplicate ids, this can differ from the entry the
        // constructor kept.
        var treasureData = _treasureDataList.Find(e => e.id == difficultyLevel);
        if (treasureData == null)
        {
            Debug.LogError($"No treasure found with ID {difficultyLevel}");
            return null;
        }

        // A new object replaces the stored one, so a status returned earlier keeps its old values.
        var newStatus = new TreasureStatus
        {
            id = treasureData.id,
            timelimit = treasureData.timelimit,
            misslimit = treasureData.misslimit
        };

        _currentTreasureStatuses[difficultyLevel] = newStatus;
        return newStatus;
    }


}
