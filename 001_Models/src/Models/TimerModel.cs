/*
 * Counts down from a time limit. SetTimeLimit stores the limit, ResetTimer copies it into the
 * observable CurrentTime, and each UpdateTime subtracts elapsed seconds until zero, when
 * TimerExpired is raised. The _isTimerExpired flag gates both updates and extensions. StopTimer
 * sets it without raising the event, and only ResetTimer clears it.
 */
using System;
using UniRx;
using UnityEngine;

namespace Models
{
    /// <summary>
    /// ゲーム内で使用されるタイマーのモデルを管理するクラス。
    /// タイムリミットの設定、タイマーのリセット、更新、および期限切れの通知を行う。
    /// </summary>
    public class TimerModel
    {
        /// <summary>
        /// Remaining seconds, published to subscribers of CurrentTime on each change.
        /// </summary>
        private readonly ReactiveProperty<float> _currentTime = new ReactiveProperty<float>();
        // タイムリミット（制限時間）。
        private float _timeLimit;
        // タイマーが期限切れになったかどうかのフラグ。
        private bool _isTimerExpired;
        /// <summary>
        /// タイマーの現在時刻を取得するプロパティ。
        /// </summary>
        public IReadOnlyReactiveProperty<float> CurrentTime => _currentTime;

        /// <summary>
        /// タイマーのタイムリミットを取得するプロパティ。
        /// </summary>
        public float TimeLimit => _timeLimit;
        /// <summary>
        /// タイマーの期限切れを通知するイベント。
        /// </summary>
        public event Action TimerExpired;
        /// <summary>
        /// タイマーにタイムリミットを設定するメソッド。
        /// </summary>
        /// <param name="timeLimit">設定するタイムリミット（秒）。</param>
        public void SetTimeLimit(float timeLimit)
        {
            // Does not touch the remaining time; the new limit applies from the next ResetTimer.
            _timeLimit = timeLimit;
            Debug.Log($"タイムリミット設定: {_timeLimit}");
        }

        /// <summary>
        /// タイマーをリセットするメソッド。現在時刻をタイムリミットに戻し、期限切れフラグをリセット。
        /// </summary>
        public void ResetTimer()
        {
            // A zero or negative limit leaves the remaining time and the expired flag unchanged.
            if (_timeLimit <= 0)
            {
                Debug.LogError("タイムリミットがゼロ以下です。リセットを行いません。");
                return;
            }

            _currentTime.Value = _timeLimit;
            _isTimerExpired = false;
            Debug.LogError($"タイマーリセット: {_currentTime.Value}秒");
        }

        /// <summary>
        /// タイマーの時間を更新するメソッド。残り時間が0になった場合、期限切れを通知。
        /// </summary>
        /// <param name="deltaTime">前回のフレームから経過した時間（秒）。</param>
        public void UpdateTime(float deltaTime)
        {
            if (_isTimerExpired) return;

            // ResetTimer must run first: starting from the default 0, the first update expires at
            // once. Subscribers can see a negative value before the clamp below; e.g. 0.3
            // remaining minus 0.5 publishes −0.2, then 0.
            _currentTime.Value -= deltaTime;

            if (_currentTime.Value <= 0)
            {
                _currentTime.Value = 0;
                _isTimerExpired = true;
                Debug.Log("Timer expired event triggered");
                // The flag set above stops later updates from raising this again until ResetTimer.
                TimerExpired?.Invoke();
            }
        }

        /// <summary>
        /// タイマーを停止するメソッド。期限切れフラグを設定して TimerExpired イベントの発行を防ぐ。
        /// </summary>
        public void StopTimer()
        {
            _isTimerExpired = true;
        }

        /// <summary>
        /// タイマーの時間を延長するメソッド。
        /// </summary>
        /// <param name="extraTime">延長する時間（秒）。</param>
        public void ExtendTimeLimit(float extraTime)
        {
            if (!_isTimerExpired)
            {
                // Extends only the remaining time; _timeLimit is unchanged, so a later ResetTimer
                // drops the extension.
                _currentTime.Value += extraTime;
                Debug.LogError($"タイムリミットが {extraTime} 秒延長されました。新しい残り時間: {_currentTime.Value} 秒");
            }
        }
    }
}
