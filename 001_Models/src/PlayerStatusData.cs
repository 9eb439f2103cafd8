using System;
using UnityEngine;

/// <summary>
/// プレイヤーのステータスを保持するアセット。hpを書き換えるとOnHPChangedが呼ばれる
/// </summary>
[CreateAssetMenu(fileName = "PlayerStatusData", menuName = "ScriptableObjects/PlayerStatusData", order = 1)]
public class PlayerStatusData : ScriptableObject
{
    public int lv;
    public int maxhp;
    [SerializeField] private int _hp;
    public int att;
    public int deff;
    public int exp;
    public int xp;
    public int hand;

    public event Action<int> OnHPChanged;

    /// <summary>
    /// Only the setter raises OnHPChanged, even when the value is unchanged; direct writes to _hp
    /// do not. No clamping to maxhp happens here.
    /// </summary>
    public int hp
    {
        get => _hp;
        set
        {
            _hp = value;
            OnHPChanged?.Invoke(_hp);
        }
    }
}
