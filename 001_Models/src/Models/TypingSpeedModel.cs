/*
 * Measures typing speed in characters per second. Callers add frame time with AddTime and count
 * characters with IncreaseTypeCount. CalculateTypingSpeed divides the two and publishes the result
 * through OnChangedTypingSpeed, so the published speed changes only when it or StopMeasure runs.
 */
using System;
using UniRx;
using UnityEngine;

namespace Models
{
    /// <summary>
    /// タイピング速度を管理するモデル。入力された文字数と経過時間を基にタイピング速度を計算し、リアクティブに提供する。
    /// </summary>
    public class TypingSpeedModel
    {
        private readonly ReactiveProperty<float> _reactivePropertyTypingSpeed = new ReactiveProperty<float>(0);
        private readonly ReactiveProperty<float> _reactivePropertyTime = new ReactiveProperty<float>(0);
        private readonly ReactiveProperty<int> _reactivePropertyTypeCount = new ReactiveProperty<int>(0);

        /// <summary>
        /// 現在のタイピング速度を変更した際に通知する IObservable インターフェースを取得する。
        /// </summary>
        public IObservable<float> OnChangedTypingSpeed => _reactivePropertyTypingSpeed;

        /// <summary>
        /// 経過時間を加算する。
        /// </summary>
        /// <param name="deltaTime">加算する経過時間（秒単位）。</param>
        public void AddTime(float deltaTime)
        {
            _reactivePropertyTime.Value += deltaTime;
        }

        /// <summary>
        /// タイプされた文字数を1増加させる。
        /// </summary>
        public void IncreaseTypeCount()
        {
            _reactivePropertyTypeCount.Value++;
        }

        /// <summary>
        /// 現在のタイピング速度（文字数/秒）を計算する。
        /// </summary>
        public void CalculateTypingSpeed()
        {
            // No elapsed time yields 0 rather than a division by zero.
            if (_reactivePropertyTime.Value > 0)
            {
                var typingSpeed = _reactivePropertyTypeCount.Value / _reactivePropertyTime.Value;
                // Rounds up to two decimals: 7 characters in 3 seconds is 2.333…, ×100 gives
                // 233.33, the ceiling is 234, giving 2.34.
                _reactivePropertyTypingSpeed.Value = Mathf.Ceil(typingSpeed * 100f) / 100f; // 小数点以下を切り上げ
            }
            else
            {
                _reactivePropertyTypingSpeed.Value = 0;
            }
        }

        /// <summary>
        /// タイピング速度の測定を開始し、関連するプロパティをリセットする。
        /// </summary>
        public void StartMeasure()
        {
            // Keeps the last published speed; only StopMeasure also zeroes it.
            _reactivePropertyTypeCount.Value = 0;
            _reactivePropertyTime.Value = 0;
        }

        public void StopMeasure()
        {
            _reactivePropertyTime.Value = 0;
            _reactivePropertyTypeCount.Value = 0;
            _reactivePropertyTypingSpeed.Value = 0;
        }

        public float GetCurrentTypingSpeed()
        {
            return _reactivePropertyTypingSpeed.Value;
        }
    }
}
