/*
 * Master item data: category and type enums, plus MstItemEntity rows that hold id, name, price, a
 * not-for-sale flag, rate and category. The MstItems asset collects these rows in its Entities
 * list.
 */
using System.Collections.Generic;
using UnityEngine;

public enum MstItemCategory 
{
    素材,
    ポーション,
    鉱石
}

public enum MstItemType
{
    HealingPotion,
    ItemDropBonus,
    ResurrectionPotion,
    MagicBoostItem,
    AttackBoost,
    EquipChange,
    OtherMedicines,
    InfiniteAmmoPotion,
    Weapone,
}
 
[System.Serializable]
public class MstItemEntity
{
    public int id;
    public string name;
    public int price;
    public bool isNotForSale;
    public float rate;
    public MstItemCategory category;
}

[ExcelAssetAttribute] 
public class MstItems : ScriptableObject
{
	public List<MstItemEntity> Entities;
}
