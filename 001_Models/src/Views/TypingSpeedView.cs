/*
 * Shows the typing speed and passes each positive speed to the game-over view. Speeds are queued
 * by EnqueueTypingSpeed and applied once per frame from an Update stream.
 */
using System.Collections;
using System.Collections.Generic;
using Models;
using TMPro;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace Views
{
    public class TypingSpeedView : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI textMeshPro;
        [SerializeField] private GameOverView gameOverView;

        /// <summary>
        /// Speeds wait here until the next Update pass.
        /// </summary>
        private readonly Queue<float> _queueTypingSpeed = new Queue<float>();
        private float _typingSpeed;

        private void Awake()
        {
            this.UpdateAsObservable()
                .Subscribe(_ =>
                {
                    var updateView = false;

                    // Only the last speed queued in a frame is shown or passed on; earlier ones in
                    // the same frame are dropped.
                    while (_queueTypingSpeed.Count > 0)
                    {
                        _typingSpeed = _queueTypingSpeed.Dequeue();

                        updateView = true;
                    }

                    if (updateView)
                    {
                        textMeshPro.text = $"タイピング速度：{_typingSpeed:F2} keys/sec";
                        // A speed of 0 or less updates the text but is not added to gameOverView.
                        if (_typingSpeed > 0) // 速度が0より大きい場合のみ追加
                        {
                            gameOverView.AddTypingSpeed(_typingSpeed);
                        }
                    }
                })
                .AddTo(gameObject);
        }

        /// <summary>
        /// Only queues the value; nothing is shown until the next Update.
        /// </summary>
        public void EnqueueTypingSpeed(float typingSpeed)
        {
            _queueTypingSpeed.Enqueue(typingSpeed);
        }
    }
}
