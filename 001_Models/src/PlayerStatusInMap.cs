/*
 * Loads the player's stats for the current level from a per-level table and keeps HP within
 * 0..maxhp. Start copies the first-entry flag, loads the stats and then clamps HP. That order
 * means the clamp uses the newly loaded maxhp. IncreaseHP and DecreaseHP are the clamped ways to
 * change HP afterwards.
 */
using UnityEngine;

public class PlayerStatusInMap : MonoBehaviour
{
    public PlayerStatusData playerStatusData; // プレイヤーのステータスデータ
    public ActorData actorData; // レベルごとのステータスが格納されたActorData
    public FirstMapIn firstMapIn; // 初回マップ進入状態を取得するためのFirstMapInスクリプト
    public bool isFirst; // 初回マップ進入の状態を保持

    void Start()
    {
        // 初回マップ進入状態をFirstMapInスクリプトから取得
        isFirst = firstMapIn.isFirstMapIn;

        // プレイヤーのステータスを更新
        UpdatePlayerStatus();

        // HPが最大HPを超えている場合は、HPを最大HPに制限
        if (playerStatusData.hp > playerStatusData.maxhp)
        {
            // Example: hp 45 with a level row giving maxhp 40 leaves hp at 40; hp is never raised
            // here.
            playerStatusData.hp = playerStatusData.maxhp;
        }
    }

    // プレイヤーのステータスをマップシーン遷移時に更新するメソッド
    public void UpdatePlayerStatus()
    {
        if (playerStatusData == null || actorData == null)
        {
            Debug.LogError("PlayerStatusData or ActorData is not assigned.");
            return;
        }

        // 現在のプレイヤーレベルに基づいてActorData内のステータスを取得
        int currentLevel = playerStatusData.lv;

        // レベルに対応するデータを検索
        ActorData.PlayerData levelData = actorData.player.Find(p => p.lv == currentLevel);

        // Find returns the first row whose lv equals the player's level. Only maxhp, att, deff,
        // exp and hand are copied; hp and lv stay as they were, and a missing row leaves all stats
        // unchanged.
        if (levelData != null)
        {
            // PlayerStatusDataのステータスをActorDataから取得したレベルのデータで更新
            playerStatusData.maxhp = levelData.maxhp;
            playerStatusData.att = levelData.att;
            playerStatusData.deff = levelData.deff;
            playerStatusData.exp = levelData.exp;
            playerStatusData.hand = levelData.hand;

            Debug.Log($"Player status updated to level {currentLevel} stats.");
        }
        else
        {
            Debug.LogError($"Player data for level {currentLevel} not found in ActorData.");
        }
    }

    // HPを増加させるメソッド
    public void IncreaseHP(int amount)
    {
        playerStatusData.hp += amount;
        if (playerStatusData.hp > playerStatusData.maxhp)
        {
            playerStatusData.hp = playerStatusData.maxhp;
        }
        Debug.Log($"HP increased. Current HP: {playerStatusData.hp}");
    }

    // HPを減少させるメソッド
    public void DecreaseHP(int amount)
    {
        playerStatusData.hp -= amount;
        // Example: hp 5 and amount 8 gives -3, which is clamped to 0.
        if (playerStatusData.hp < 0)
        {
            playerStatusData.hp = 0;
        }
        Debug.Log($"HP decreased. Current HP: {playerStatusData.hp}");
    }
}
