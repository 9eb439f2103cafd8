/*
 * Tracks typing mistakes as three observable counts: errors since the last reset, errors overall,
 * and errors left before the limit. IncrementErrorCount moves all three, copies the total into the
 * DifficultyData, plays a sound and may raise ErrorLimitExceeded.
 */
using System;
using UniRx;

namespace Models
{
    /// <summary>
    /// 入力エラーのカウントを管理するモデルクラス。エラーの増加と制限超過を通知する機能を提供する。
    /// </summary>
    public class TypingErrorCountModel
    {
        private readonly ReactiveProperty<int> _currentErrorCount = new ReactiveProperty<int>();
        private readonly ReactiveProperty<int> _totalErrorCount = new ReactiveProperty<int>();
        private readonly ReactiveProperty<int> _remainingErrorCount = new ReactiveProperty<int>();
        /// <summary>
        /// Zero until SetMissLimit is called, so an error before that reaches the limit
        /// immediately.
        /// </summary>
        private int _missLimit;
        private readonly DifficultyData _difficultyData;

        /// <summary>
        /// 現在のエラーカウントを公開する読み取り専用プロパティを取得する。
        /// </summary>
        public IReadOnlyReactiveProperty<int> CurrentErrorCount => _currentErrorCount;
        public IReadOnlyReactiveProperty<int> TotalErrorCount => _totalErrorCount;
        public IReadOnlyReactiveProperty<int> RemainingErrorCount => _remainingErrorCount;

        /// <summary>
        /// エラー制限を超えたときに発行されるイベント。
        /// </summary>
        public event Action ErrorLimitExceeded;

        /// <summary>
        /// TypingErrorCountModelのコンストラクタ。難易度データを保持する。
        /// </summary>
        public TypingErrorCountModel(DifficultyData difficultyData)
        {
            _difficultyData = difficultyData;
        }

        /// <summary>
        /// エラーカウントを増加させるメソッド。
        /// </summary>
        public void IncrementErrorCount()
        {
            _currentErrorCount.Value++;
            _totalErrorCount.Value++;
            // Remaining tracks limit minus current and goes negative past the limit.
            _remainingErrorCount.Value--;
            _difficultyData.misscount = _totalErrorCount.Value; // ミスカウントを更新
            AudioManager.Instance.PlaySFX("はずれ");

            // Raised on every error at or past the limit, not just the first. Example: with limit
            // 3, the third error gives current 3 and remaining 0 and raises it; a fourth raises it
            // again with remaining −1.
            if (_currentErrorCount.Value >= _missLimit)
            {
                ErrorLimitExceeded?.Invoke();
            }
        }

        /// <summary>
        /// エラーカウントをリセットする。1文字タイプ成功で呼ばれる。
        /// </summary>
        public void ResetErrorCount()
        {
            _currentErrorCount.Value = 0;
            _remainingErrorCount.Value = _missLimit;
        }

        public void ResetAllErrorCounts()
        {
            _currentErrorCount.Value = 0;
            _totalErrorCount.Value = 0;
            // Resets the total, but DifficultyData.misscount keeps its last value until the next
            // error.
            _remainingErrorCount.Value = _missLimit;
        }

        public void SetMissLimit(int missLimit)
        {
            _missLimit = missLimit;
            // Resets remaining but leaves the current count as it is.
            _remainingErrorCount.Value = missLimit;
        }

        public int GetMissLimit()
        {
            return _missLimit;
        }
    }
}
