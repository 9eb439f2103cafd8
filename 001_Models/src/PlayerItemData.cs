/*
 * Data asset marked with the ExcelAsset attribute, holding three serialized row lists: the
 * ExchangeItem catalog, goods rows and shop level rows.
 */
using System.Collections.Generic;
using UnityEngine;

[ExcelAsset]
public class PlayerItemData : ScriptableObject
{
    [System.Serializable]
    public class ItemData
    {
        public int id;
        public string name;
        public string detail;
        public int price;
        public string prefab;
        public string sprite;
    }
    [System.Serializable]
    public class GoodsData
    {
        public int id;
        public string name;
        public string detail;
        public int price;
        public string sprite;
        public int value1;
        public int value2;
    }

    [System.Serializable]
    public class ShopLevelData
    {
        public int item1;
        public int item2;
        public int item3;
        public int item4;
        public int item5;
        public int item6;
        public int item7;
        public int item8;
        public int item9;
        public int item10;
        public int item11;
        public int item12;
        public int item13;
        public int item14;
    }







    /// <summary>
    /// Looked up by id in PlayerInventory.AddItem and in PlayerInventoryManager's dictionary; if
    /// ids repeat, Find returns the first match while the dictionary keeps the last.
    /// </summary>
    public List<ItemData> ExchangeItem;
    public List<GoodsData> goods;
    public List<ShopLevelData> shopLevel;
   
}
