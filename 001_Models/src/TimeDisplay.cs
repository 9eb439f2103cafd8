/*
 * Shows the local clock, rewritten every frame in 24-hour HH:mm form with leading zeros, such as
 * 09:05 or 17:30.
 */
using UnityEngine;
using TMPro;
using System;

public class TimeDisplay : MonoBehaviour
{
    // 時間を表示するTextMeshProコンポーネント
    public TMP_Text timeText;

    // Startメソッドは最初のフレーム更新前に呼ばれます
    void Start()
    {
        if (timeText == null)
        {
            Debug.LogError("TMP_Text component is not assigned.");
            return;
        }
    }

    // Updateメソッドは毎フレーム呼ばれます
    void Update()
    {
        // 現在の時間を取得し、テキストを更新
        timeText.text = DateTime.Now.ToString("HH:mm");
    }
}
