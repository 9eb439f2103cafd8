/// <summary>
/// Map event kinds and card effect kinds, each a plain enum numbered from 0.
/// </summary>
public enum MapEventType
{
    Battle,
    Card,
    Heal,
    Treasure,
    Extra,
}

public enum CardEffectType
{
    ExtendTimeLimit,
    HealPlayer,
    NullifyDamage,
    HealOnCorrectTyping,
    IncreaseAttackPower,
    IncreaseDropCount,
}
