/*
 * Shows the misses used against the miss limit and makes the text pulse red when two thirds of the
 * limit are exceeded. After injection, Start subscribes to both the remaining and total error
 * counts. Each change redraws the text with the current miss limit and starts or stops the pulse
 * coroutine.
 */
using System.Collections;
using Models;
using TMPro;
using UniRx;
using UnityEngine;
using VContainer;

namespace Views
{
    public class TypingErrorCountView : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI textMeshPro;

        private TypingErrorCountModel _typingErrorCountModel;
        /// <summary>
        /// Null whenever no pulse is running; this is what prevents a second coroutine from
        /// starting.
        /// </summary>
        private Coroutine _blinkCoroutine;

        [Inject]
        public void Construct(TypingErrorCountModel typingErrorCountModel)
        {
            _typingErrorCountModel = typingErrorCountModel;
        }

        private void Start()
        {
            // Either count changing triggers a full redraw, and the other value is read from the
            // model.
            _typingErrorCountModel.RemainingErrorCount.Subscribe(remainingErrorCount =>
            {
                UpdateErrorCountText(remainingErrorCount,
                    _typingErrorCountModel.TotalErrorCount.Value,
                    _typingErrorCountModel.GetMissLimit());
            }).AddTo(gameObject);

            _typingErrorCountModel.TotalErrorCount.Subscribe(totalErrorCount =>
            {
                UpdateErrorCountText(_typingErrorCountModel.RemainingErrorCount.Value,
                    totalErrorCount,
                    _typingErrorCountModel.GetMissLimit());
            }).AddTo(gameObject);
        }

        private void UpdateErrorCountText(int remainingErrorCount, int totalErrorCount, int missLimit)
        {
            // The shown number is the limit minus the remaining misses; with a limit of 10 and 3
            // remaining, it shows 7/10.
            textMeshPro.text = $"Miss：<size=200%>{(remainingErrorCount - missLimit) * -1}/{missLimit}</size>";
            // Integer division sets the threshold: a limit of 10 gives 6, so pulsing starts at the
            // seventh miss.
            if ((remainingErrorCount - missLimit) * -1 > missLimit * 2 / 3)
            {
                if (_blinkCoroutine == null)
                {
                    _blinkCoroutine = StartCoroutine(BlinkText());
                }
            }
            else
            {
                if (_blinkCoroutine != null)
                {
                    StopCoroutine(_blinkCoroutine);
                    _blinkCoroutine = null;
                    // The pulse may stop mid-fade, so the text colour is forced back to white.
                    textMeshPro.color = Color.white;
                }
            }
        }

        private IEnumerator BlinkText()
        {
            // The colour when the pulse starts is captured as the base for each fade.
            var originalColor = textMeshPro.color;
            var blinkColor = Color.red; // 点滅色として赤を使用
            var blinkDuration = 1f; // 1秒で戻るように設定

            while (true)
            {
                float elapsed = 0f;
                while (elapsed < blinkDuration)
                {
                    elapsed += Time.deltaTime;
                    // The sine goes from 0 to 1 and back to 0 over one second, peaking in red at
                    // 0.5 s. Color.Lerp clamps t, so a slightly negative last value still gives
                    // the base colour.
                    float t = Mathf.Sin(elapsed * Mathf.PI / blinkDuration);
                    textMeshPro.color = Color.Lerp(originalColor, blinkColor, t);
                    yield return null;
                }

                // An extra one-frame wait between pulses.
                yield return null; // 1フレーム待機
            }
        }
    }
}
