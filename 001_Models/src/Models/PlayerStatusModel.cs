/*
 * Tracks the player's level, HP, XP and stats from the per-level player rows in ActorData and
 * mirrors them into a PlayerStatusData object. The constructor restores level, HP and XP from that
 * object, writes everything back, and subscribes so that each Xp or Hp change rewrites it.
 * IncreaseXp drives level-ups through LevelUp and InitializeStatus. ReduceHp spends shields before
 * HP and raises PlayerDied at zero, and the typing hooks draw on a shared counter of heals.
 */
using System;
using static ActorData;
using UniRx;
using UnityEngine;

namespace Models
{
    /// <summary>
    /// プレイヤーのHP(体力)とXP(経験値)とLv(レベル)を管理するクラス
    /// </summary>
    public class PlayerStatusModel
    {
        private ActorData _actorData;
        private PlayerStatusData _playerStatusData;
        /// <summary>
        /// Highest lv among the player rows, found once in the constructor. IncreaseXp stops
        /// levelling up here, and an empty list gives 0.
        /// </summary>
        private int _maxLevel;
        private int temporaryShieldCount = 0; // 回避できる回数を保持する変数
        private int healOnCorrectTyping = 0; // 正しいタイピング時に回復するHP量を保持する変数
        private int attackPowerBonus = 0; // 攻撃力増加量を保持する変数
        private int baseAtt = 0; // 基本攻撃力
        private int correctTypingCount = 0; // 正しいタイピングの回数を保持する変数

        public ReactiveProperty<int> Hp { get; private set; } = new ReactiveProperty<int>(); // 体力
        public ReactiveProperty<int> Xp { get; private set; } = new ReactiveProperty<int>(); // 経験値
        public int Lv { get; private set; } // レベル
        public int MaxHP { get; private set; } // 体力の上限
        public int Att { get; private set; } // 攻撃力
        public int Deff { get; private set; } // 防御力
        public int Exp { get; private set; } // レベルアップに必要な経験値
        public int Hand { get; private set; } // ハンド数

        public event Action PlayerDied; // プレイヤーが死んだ時のイベント
        public event Action<int, bool> OnShieldCountChanged; // シールドが変化した時のイベント
        public event Action OnLevelUp; // レベルアップ時のイベント

        public PlayerStatusModel(ActorData actorData, PlayerStatusData playerStatusData)
        {
            _actorData = actorData;
            _playerStatusData = playerStatusData;
            _maxLevel = GetMaxLevel();
            // InitializeStatus and the xp read must come before UpdateScriptableObject, which
            // overwrites every saved field, including the hp and xp read here.
            InitializeStatus(_playerStatusData.lv);
            // ScriptableObjectから経験値を取得
            Xp.Value = _playerStatusData.xp;

            // ScriptableObjectを更新
            UpdateScriptableObject();
            // Subscribing to a ReactiveProperty runs the handler once with the current value. It
            // then runs again on each new Xp or Hp value, each time rewriting all saved fields.
            Xp.Subscribe(_ => UpdateScriptableObject()).AddTo(new CompositeDisposable());
            Hp.Subscribe(_ => UpdateScriptableObject()).AddTo(new CompositeDisposable());
        }

        private int GetMaxLevel()
        {
            int maxLevel = 0;
            foreach (var player in _actorData.player)
            {
                if (player.lv > maxLevel)
                {
                    maxLevel = player.lv;
                }
            }
            return maxLevel;
        }

        public void InitializeStatus(int level)
        {
            var playerData = _actorData.player.Find(p => p.lv == level);
            if (playerData != null)
            {
                Lv = playerData.lv;
                MaxHP = playerData.maxhp;
                // HP comes from the saved data rather than the row, so current HP carries across
                // level-ups and reloads. ResetStatus differs only in taking the row's hp.
                Hp.Value = _playerStatusData.hp;
                baseAtt = playerData.att;
                // Att goes back to the row's value, so attack added earlier through
                // IncreaseAttackPower is no longer included after this runs.
                Att = baseAtt;
                Deff = playerData.deff;
                Exp = playerData.exp;
                Hand = playerData.hand;
                OnShieldCountChanged?.Invoke(temporaryShieldCount, true);
            }
            else
            {
                Debug.LogError($"Player data for level {level} not found.");
            }
        }

        public void ResetStatus(int level)
        {
            var playerData = _actorData.player.Find(p => p.lv == level);
            if (playerData != null)
            {
                Lv = playerData.lv;
                MaxHP = playerData.maxhp;
                Hp.Value = playerData.hp;
                baseAtt = playerData.att;
                Att = baseAtt;
                Deff = playerData.deff;
                Exp = playerData.exp;
                Hand = playerData.hand;
                OnShieldCountChanged?.Invoke(temporaryShieldCount, true);
            }
            else
            {
                Debug.LogError($"Player data for level {level} not found.");
            }
        }

        public void ReduceHp(int damage)
        {
            // A shield cancels the entire hit whatever the damage. With 2 shields, hits of 50 and
            // 5 are both absorbed, and only a third hit lowers HP.
            if (temporaryShieldCount > 0)
            {
                Debug.LogError($"ダメージが無効化されました. Remaining shield count: {temporaryShieldCount - 1}");
                temporaryShieldCount--;
                OnShieldCountChanged?.Invoke(temporaryShieldCount, false);
            }
            else
            {
                var oldHp = Hp.Value;
                Hp.Value -= damage;
                // HP is clamped at zero. A player with 10 HP taking 25 damage ends at 0, raises
                // PlayerDied and logs a loss of 10.
                if (Hp.Value < 0) Hp.Value = 0;

                if (Hp.Value == 0)
                {
                    PlayerDied?.Invoke(); // プレイヤーが死んだ時のイベントを発火
                }
                
                Debug.Log($"Player HP reduced by {oldHp - Hp.Value} (from {oldHp} to {Hp.Value})");
            }
        }

        public void HealHp(int healAmount)
        {
            var oldHp = Hp.Value;
            // Healing is capped at MaxHP. With MaxHP 100, a player at 80 HP healed by 30 ends at
            // 100 and the log shows 20.
            Hp.Value = Mathf.Min(Hp.Value + healAmount, MaxHP);
            _playerStatusData.hp = Hp.Value;
            
            Debug.Log($"Player HP healed by {Hp.Value - oldHp} (from {oldHp} to {Hp.Value})");
        }

        public void IncreaseXp(int exp)
        {
            Xp.Value += exp;
            Debug.Log($"Player gained {exp} XP. Total XP: {Xp.Value}");
            
            // The loop allows several level-ups from one gain. At Lv 1 needing 100 with 90 XP,
            // gaining 150 gives 240, leaving 140 at Lv 2. If Lv 2 needs 120, a second level-up
            // leaves 20 at Lv 3.
            while (Xp.Value >= Exp && Lv < _maxLevel)
            {
                LevelUp();
            }

            if (Lv >= _maxLevel)
            {
                Xp.Value = Mathf.Min(Xp.Value, Exp); // 最大レベルに達したら経験値を最大値に保つ
            }
        }
        
        private void LevelUp()
        {
            // The excess is taken before InitializeStatus replaces Exp with the next level's
            // requirement.
            var excessXp = Xp.Value - Exp;
            Lv++;
            InitializeStatus(Lv);
            Xp.Value = excessXp;
            // When the XP value has changed, its handler has already copied the new MaxHP into the
            // saved data, which this refill then reads.
            Hp.Value = _playerStatusData.maxhp; // HPを全回復

            Debug.Log($"Player leveled up to Lv {Lv}. Remaining XP: {Xp.Value}");

            OnLevelUp?.Invoke();
        }
        
        private void UpdateScriptableObject()
        {
            _playerStatusData.lv = Lv;
            _playerStatusData.maxhp = MaxHP;
            _playerStatusData.hp = Hp.Value;
            _playerStatusData.att = Att;
            _playerStatusData.deff = Deff;
            _playerStatusData.exp = Exp;
            _playerStatusData.xp = Xp.Value;
            _playerStatusData.hand = Hand;

            Debug.Log("ScriptableObject updated with current player status.");
        }

        public void AddTemporaryShield(int count)
        {
            // Shields do not stack. With 2 left, adding 3 keeps 2, though the change event still
            // fires.
            if (temporaryShieldCount == 0)
            {
                temporaryShieldCount = count;
            }
            OnShieldCountChanged?.Invoke(temporaryShieldCount, true);
            Debug.LogError($"シールド回数が追加された: {count}. Total shield count: {temporaryShieldCount}");
        }

        public void AddHealOnCorrectTyping(int value, int correctTypingLimit)
        {
            // Both values are overwritten, not added, so a new grant replaces any remaining one.
            healOnCorrectTyping = value;
            correctTypingCount = correctTypingLimit;
        }

        public void IncreaseAttackPower(int value)
        {
            attackPowerBonus += value;
            Att += value;
            Debug.Log($"Attack power increased by {value}. Total attack power: {Att}");
        }

        public void OnTextCompleted()
        {
            if (correctTypingCount > 0)
            {
                HealHp(healOnCorrectTyping);
                correctTypingCount--;
                Debug.Log($"Healed {healOnCorrectTyping} HP for correct typing. Remaining heals: {correctTypingCount}");
            }
        }

        /// <summary>
        /// Shares its counter with OnTextCompleted but spends a count without healing. With a limit
        /// of 3, two updates followed by one completion give a single heal.
        /// </summary>
        public void OnTextUpdated()
        {
            if (correctTypingCount > 0)
            {
                correctTypingCount--;
                Debug.Log($"HealOnCorrectTyping effect count decremented. Remaining count: {correctTypingCount}");
            }
        }
    }
}
