/*
 * Every frame, writes into a TextMeshPro label the text of the last configured entry that the
 * EventManager reports as completed. The order of eventTexts sets priority, not completion time.
 * With entries A, B and C, where A and C are completed, C's text is shown even if A finished
 * later. When no entry is completed, or the chosen entry's text is empty, the fallback string is
 * shown.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class EventProgressDisplay : MonoBehaviour
{
    [System.Serializable]
    public class EventText
    {
        public string eventName; // イベントの名前
        public string eventTextContent; // イベントに対応するテキスト内容
    }

    [Header("Event Manager & UI Components")]
    public EventManager eventManager; // イベント管理用のScriptableObject
    public TextMeshProUGUI eventTextDisplay; // 表示用のUI要素

    [Header("Event Text Settings")]
    public List<EventText> eventTexts = new List<EventText>(); // イベント名とテキスト内容を関連付けたリスト

    void Start()
    {
        // 初期化時に最初のUpdateを行う
        UpdateEventTextDisplay();
    }

    void Update()
    {
        // 毎フレームの更新を行う
        UpdateEventTextDisplay();
    }
    
    private void UpdateEventTextDisplay()
    {
        // 表示するテキストを取得
        string displayText = GetLatestCompletedEventText();

        // テキストが見つかればそれを表示
        if (!string.IsNullOrEmpty(displayText))
        {
            eventTextDisplay.text = displayText;
        }
        else
        {
            eventTextDisplay.text = "No completed event";
        }
    }

    private string GetLatestCompletedEventText()
    {
        // Each entry runs a linear search over the manager's flags, so one frame costs entries
        // times flags name comparisons.
        EventText latestEvent = null;

        // eventTextsリストを順番にチェックして、最後に一致したイベントを選択
        for (int i = 0; i < eventTexts.Count; i++)
        {
            var eventText = eventTexts[i];
            if (eventManager.IsEventCompleted(eventText.eventName))
            {
                latestEvent = eventText; // 最後に一致したイベントを更新
            }
        }

        // 条件に一致するイベントが見つからなければnullを返す
        return latestEvent != null ? latestEvent.eventTextContent : null;
    }
}
