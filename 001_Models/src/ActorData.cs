/*
 * Player levels, enemies and treasure encounters are held as serializable tables in a
 * ScriptableObject asset. GameLifetimeScope registers the asset and passes it to the enemy,
 * treasure and player status models. Each nested class is one table row.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[ExcelAsset]
public class ActorData : ScriptableObject
{
    public List<PlayerData> player;
    public List<EnemyData> enemy;
    public List<TreasureData> treasures;

    [Serializable]
    public class PlayerData
    {
        public int lv;
        public int maxhp;
        public int hp;
        public int att;
        public int deff;
        public int exp;
        public int xp;
        public int hand;
    }

    [Serializable]
    public class EnemyData
    {
        /// <summary>
        /// Enemy rows are keyed by a difficulty level, and nextid names another value of the same
        /// enum.
        /// </summary>
        public Enums.DifficultyLevel id;
        public Enums.DifficultyLevel nextid;
        public int maxhp;
        public int hp;
        public int att;
        public float timelimit;
        public int misslimit;
        public int exp;
        public int stagefloor;
        public bool isBoss;
    }

    [Serializable]
    public class TreasureData
    {
        /// <summary>
        /// Treasure rows carry only a time limit and a miss limit, with no hit points or attack.
        /// </summary>
        public Enums.DifficultyLevel id;
        public float timelimit;
        public int misslimit;
    }
}
