/*
 * Resets a run's progress when the scene starts: the map tile progress, the map inventory, the
 * hand and card effects, and the first-map-entry flag. It then reloads maxhp, att, deff, exp and
 * hand for the player's current level from ActorData, keeping the level and the current HP.
 */
using UnityEngine;
using HexEditor;


public class StatusReset : MonoBehaviour
{
    [SerializeField] private HandData handData;
    [SerializeField] private CardData cardData;
    [SerializeField] private PlayerInventory mapInventory;

    public FirstMapIn firstMapIn;
    public PlayerStatusData playerStatusData;
    public ActorData actorData;

    void Start()
    {
        // シーン内のHexTileManagerを取得してリセット
        HexTileManager hexTileManager = FindObjectOfType<HexTileManager>();
        if (hexTileManager != null)
        {
            hexTileManager.ResetProgress();
        }

        // インベントリをリセット
        if (mapInventory != null)
        {
            mapInventory.inventory.Clear();
        }

        // 所持中の手札と手札効果のリセット
        if (handData != null)
        {
            handData.ClearHand();
            // Card effects are cleared only inside this check, so without a HandData they stay as
            // they are.
            cardData.ClearCardEffect();
        }

        // 初回マップ入りフラグを立てる
        firstMapIn.isFirstMapIn = true;

        // ステータスデータをリセット
        int currentLevel = playerStatusData.lv;

        // Takes the first entry whose lv equals the current level; for example, lv 3 copies that
        // row's stats.
        ActorData.PlayerData playerData = actorData.player.Find(p => p.lv == currentLevel);
        if (playerData != null)
        {
            playerStatusData.maxhp = playerData.maxhp;

            // HP is otherwise kept as it is, so only a zero HP is raised to 1.
            if (playerStatusData.hp == 0) // レベルを始めてから一回も戦闘してなかったらHPを1にする処理
            {
                playerStatusData.hp = 1;
            }
            playerStatusData.att = playerData.att;
            playerStatusData.deff = playerData.deff;
            playerStatusData.exp = playerData.exp;
            playerStatusData.hand = playerData.hand;

            Debug.Log($"Player status updated to level {currentLevel} stats.");
        }
        else
        {
            Debug.LogError($"Player data for level {currentLevel} not found in ActorData.");
        }
    }


    void Update()
    {
        
    }
}
