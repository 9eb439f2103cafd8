/*
 * Shows the next text's title. Titles are queued by EnqueueTitle and applied once per frame from
 * an Update stream, so only the latest one reaches the label.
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
    public class NextTypingTextView : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI textMeshProTitle;

        /// <summary>
        /// Titles wait here until the next Update pass.
        /// </summary>
        private readonly Queue<string> _queueTitle = new Queue<string>();
        private string _title;

        private void Awake()
        {
            this.UpdateAsObservable()
                .Subscribe(_ =>
                {
                    var updateView = false;

                    // Draining the whole queue keeps only the last title, so several titles queued
                    // in one frame cause one label write.
                    while (_queueTitle.Count > 0)
                    {
                        _title = _queueTitle.Dequeue();

                        updateView = true;
                    }

                    if (updateView)
                    {
                        textMeshProTitle.text = _title;
                    }
                })
                .AddTo(gameObject);
        }

        /// <summary>
        /// Only queues the title; the label changes on the next Update.
        /// </summary>
        public void EnqueueTitle(string title)
        {
            _queueTitle.Enqueue(title);
        }
    }
}
