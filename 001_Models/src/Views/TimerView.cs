/*
 * Shows the remaining time from a TimerModel as a slider fraction and as formatted text. Once the
 * time drops to a threshold, the text colour pulses. Initialize must be called by outside code to
 * bind the model. Each time update sets the slider and text, then starts or stops a colour
 * coroutine.
 */
using System.Collections;
using System.Globalization;
using Models;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Views
{
    public class TimerView : MonoBehaviour
    {
        [SerializeField] private Slider timerSlider;          // 時間スライダー
        [SerializeField] private TextMeshProUGUI timerText;   // 残り時間テキスト表示用
        [SerializeField] private int integerFontSize = 48;    // 整数部分のフォントサイズ
        [SerializeField] private int decimalFontSize = 24;    // 小数部分のフォントサイズ
        [SerializeField] private Color normalColor = Color.white; // 通常の文字色
        [SerializeField] private Color warningColor = Color.red;  // 警告時の文字色
        [SerializeField] private float blinkInterval = 0.5f;  // 点滅間隔（秒）
        [SerializeField] private float colorChangeSpeed = 2f;
        /// <summary>
        /// Stays null until Initialize is called; UpdateView relies on it.
        /// </summary>
        private TimerModel _timerModel;
        /// <summary>
        /// Tracks whether the blink coroutine is running, so it is started and stopped only once
        /// per crossing of the threshold.
        /// </summary>
        private bool isBlinking = false;
        private Coroutine blinkCoroutine;

        /// <summary>
        /// The subscription is tied to gameObject, so it ends when the object is destroyed.
        /// </summary>
        public void Initialize(TimerModel timerModel)
        {
            _timerModel = timerModel;
            _timerModel.CurrentTime.Subscribe(UpdateView).AddTo(gameObject);
        }

        private void UpdateView(float currentTime)
        {
            // The fraction of time left; for example, 20 seconds of a 60-second limit gives a
            // slider value of about 0.333.
            timerSlider.value = currentTime / _timerModel.TimeLimit;
            timerText.text = FormatTimeText(currentTime);

            // The threshold is one third of the limit but never below 3 seconds: a 60-second limit
            // gives 20, and a 6-second limit gives 3 rather than 2.
            float warningThreshold = Mathf.Max(_timerModel.TimeLimit / 3f, 3f);

            // 点滅チェック
            if (currentTime <= warningThreshold)
            {
                if (!isBlinking)
                {
                    isBlinking = true;
                    blinkCoroutine = StartCoroutine(SmoothBlinkCoroutine());
                }
            }
            else
            {
                if (isBlinking)
                {
                    isBlinking = false;
                    // Stopping the coroutine can leave the text mid-fade, so the normal colour is
                    // restored right after.
                    StopCoroutine(blinkCoroutine);
                    timerText.color = normalColor;
                }
            }
        }

        // テキストを整数部分と小数部分でサイズ変更するメソッド
        private string FormatTimeText(float time)
        {
            // Invariant culture guarantees '.' as the separator, so the split always yields two
            // parts. For example, 12.345 becomes "12.35", giving "12" and "35".
            string[] parts = time.ToString("F2", CultureInfo.InvariantCulture).Split('.');
            // With the default sizes, "12.35" becomes the 12 at size 48, then a dot, then 35 at
            // size 24, followed by S.
            return $"<size={integerFontSize}>{parts[0]}</size>.<size={decimalFontSize}>{parts[1]}</size>S";
        }

        private IEnumerator SmoothBlinkCoroutine()
        {
            while (isBlinking)
            {
                // 通常色から警告色に滑らかに変化
                float t = 0;
                // t rises by deltaTime times colorChangeSpeed; at a speed of 2, each half of the
                // pulse takes about 0.5 s, so a full cycle takes about 1 s.
                while (t < 1f)
                {
                    t += Time.deltaTime * colorChangeSpeed;
                    timerText.color = Color.Lerp(normalColor, warningColor, t);
                    yield return null;
                }

                // 警告色から通常色に滑らかに変化
                t = 0;
                while (t < 1f)
                {
                    t += Time.deltaTime * colorChangeSpeed;
                    timerText.color = Color.Lerp(warningColor, normalColor, t);
                    yield return null;
                }
            }
        }
    }
}
