using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Filled from a spreadsheet by ExcelImporter: each row gives an item id and the inclusive range of
/// difficulty levels where it can drop.
/// </summary>
[ExcelAsset]
public class ItemAppearData : ScriptableObject
{
    [System.Serializable]
    public class AppearData
    {
        public int id;
        public Enums.DifficultyLevel start;
        public Enums.DifficultyLevel end;
    }

    public List<AppearData> appearData;
}
