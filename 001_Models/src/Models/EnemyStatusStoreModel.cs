/*
 * Keeps the live battle status of enemies, one entry per DifficultyLevel, copied from the enemy
 * templates in ActorData. GetEnemyStatus creates an entry on first request through
 * ResetEnemyStatus. ReduceEnemyHp lowers that entry's HP and raises OnEnemyStatusChanged, and
 * reaching zero HP also raises OnEnemyDefeated with the enemy's exp and nextid. A running
 * drop-count bonus is kept alongside and is not tied to any level.
 */
using System;
using System.Collections.Generic;
using static ActorData;
using Structs;
using UnityEngine;
using Enums;

namespace Models
{
    public class EnemyStatusStoreModel
    {
        private readonly List<EnemyData> _enemyDataList;
        
        private int dropCountBonus = 0; // ドロップ数ボーナスを保持する変数

        /// <summary>
        /// Holds the live status for each level. ResetEnemyStatus adds each entry and replaces it
        /// whole on every reset, so damage already taken is lost when a level is reset.
        /// </summary>
        private Dictionary<DifficultyLevel, EnemyStatus> _currentEnemyStatuses = new Dictionary<DifficultyLevel, EnemyStatus>();

        public event Action<EnemyStatus> OnEnemyStatusChanged;
        public event Action<int, DifficultyLevel> OnEnemyDefeated; // 敵が倒された時のイベント

        public EnemyStatusStoreModel(ActorData actorData)
        {
            _enemyDataList = actorData.enemy;
        }

        public EnemyStatus GetEnemyStatus(DifficultyLevel difficultyLevel)
        {
            if (!_currentEnemyStatuses.ContainsKey(difficultyLevel))
            {
                ResetEnemyStatus(difficultyLevel);
            }
            return _currentEnemyStatuses[difficultyLevel];
        }
        
        public bool IsTreasureStage(DifficultyLevel difficultyLevel)
        {
            // Integer division puts levels 100 through 199 in the treasure range: 150 / 100 is 1,
            // while 99 gives 0 and 200 gives 2.
            return (int)difficultyLevel / 100 == 1;
        }

        public EnemyStatus ResetEnemyStatus(DifficultyLevel difficultyLevel)
        {
            // Takes the first template whose id matches. When none matches, an error is logged and
            // a default status is returned without being stored.
            var enemyData = _enemyDataList.Find(e => e.id == difficultyLevel);
            if (enemyData != null)
            {
                var newStatus = new EnemyStatus
                {
                    id = enemyData.id,
                    maxhp = enemyData.maxhp,
                    hp = enemyData.hp,
                    att = enemyData.att,
                    timelimit = enemyData.timelimit,
                    misslimit = enemyData.misslimit,
                    exp = enemyData.exp,
                    nextid = enemyData.nextid,
                    stagefloor = enemyData.stagefloor,
                    isBoss = enemyData.isBoss
                };
                _currentEnemyStatuses[difficultyLevel] = newStatus;
                return newStatus;
            }
            else
            {
                Debug.LogError($"No enemy found with ID {difficultyLevel}");
                return new EnemyStatus();
            }
        }

        public void ReduceEnemyHp(DifficultyLevel difficultyLevel, int damage)
        {
            if (_currentEnemyStatuses.ContainsKey(difficultyLevel))
            {
                var currentStatus = _currentEnemyStatuses[difficultyLevel];
                currentStatus.hp -= damage;
                // HP is clamped at zero. An enemy with 30 HP taking 45 damage ends at 0 and raises
                // OnEnemyDefeated after the change event. A later hit on an enemy already at 0 HP
                // raises it again.
                if (currentStatus.hp < 0) currentStatus.hp = 0;

                _currentEnemyStatuses[difficultyLevel] = currentStatus;
                OnEnemyStatusChanged?.Invoke(currentStatus);
                
                Debug.Log($"Enemy HP reduced by {damage}. Current HP: {currentStatus.hp}");

                if (currentStatus.hp == 0)
                {
                    OnEnemyDefeated?.Invoke(currentStatus.exp, currentStatus.nextid);
                    return;
                }
            }
            else
            {
                Debug.LogError($"No current enemy status found with ID {difficultyLevel}");
            }
        }

        public void IncreaseDropCount(int value)
        {
            // The bonus only accumulates here and stays until ResetDropCountBonus sets it back to
            // zero.
            dropCountBonus += value;
            Debug.Log($"Drop count bonus increased by {value}. Total drop count bonus: {dropCountBonus}");
        }

        public int GetDropCountBonus()
        {
            return dropCountBonus;
        }
        
        public void ResetDropCountBonus()
        {
            dropCountBonus = 0;
            Debug.Log("Drop count bonus reset.");
        }
    }
}
