/*
 * Shows the player's HP on the map as a gauge and an "HP:current / max" text. Start checks the
 * three references, sets the gauge without animation and caches the HP. Update then polls
 * PlayerStatusData each frame, and only when HP changes does it animate the gauge and rewrite the
 * text.
 */
using UnityEngine;
using TMPro;

public class MapPlayerStatusView : MonoBehaviour
{
    [SerializeField] private PlayerStatusData playerStatusData; // 既存のプレイヤーステータスデータ
    [SerializeField] private GaugeController gaugeController; // HPゲージのコントローラー
    [SerializeField] private TMP_Text hpText; // HP表記用のテキストコンポーネント

    private int previousHP;

    private void Start()
    {
        // プレイヤーステータスデータのチェック
        if (playerStatusData == null)
        {
            Debug.LogError("PlayerStatusData is not assigned.");
            return;
        }

        // GaugeControllerのチェック
        if (gaugeController == null)
        {
            Debug.LogError("GaugeController is not assigned.");
            return;
        }

        // HPテキストのチェック
        if (hpText == null)
        {
            Debug.LogError("HP Text (TMP) is not assigned.");
            return;
        }

        // 初期HPゲージを設定
        gaugeController.SetMaxHP(playerStatusData.maxhp);
        gaugeController.SetHPWithoutAnimation(playerStatusData.hp);

        // 最初のHPを保存
        previousHP = playerStatusData.hp;

        // 初期HPテキストを更新
        UpdateHPText();
    }

    private void Update()
    {
        // プレイヤーステータスに基づいてHPゲージを更新
        if (playerStatusData.hp != previousHP)
        {
            gaugeController.UpdateHP(playerStatusData.hp);
            // Caching the new value makes each HP change cause one animated update instead of one
            // per frame.
            previousHP = playerStatusData.hp;

            // HPテキストを更新
            UpdateHPText();
        }
    }

    private void UpdateHPText()
    {
        // With hp 30 and maxhp 50 this shows "HP:30 / 50"; a change to maxhp alone does not
        // trigger a refresh.
        hpText.text = $"HP:{playerStatusData.hp} / {playerStatusData.maxhp}";
    }
}
