/*
 * The asset stores typing word lists per world stage. Each Difficulty row pairs a title string
 * with a characters string.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[ExcelAsset]
public class WorldListBank : ScriptableObject
{
    public List<Difficulty> w1s1;
    public List<Difficulty> w1s2;
    public List<Difficulty> w1s5;

    [Serializable]
    public class Difficulty
    {
        public int id;
        public string titles;
        public string characters;
    }

    public List<Difficulty> GetDifficultyList(Enums.DifficultyLevel difficulty)
    {
        // Two levels share each list. W1_101 and W1_102 give w1s1, W1_201 and W1_202 give w1s2,
        // and T_1 gives w1s5. Any other level throws ArgumentException, so a new enum value needs
        // a case here.
        switch (difficulty)
        {
            case Enums.DifficultyLevel.W1_101:
                Debug.Log("W101");
                // The list is returned by reference, so changes made by a caller affect the
                // asset's own list.
                return w1s1;
            case Enums.DifficultyLevel.W1_102:
                Debug.Log("W101");
                return w1s1;
            case Enums.DifficultyLevel.W1_201:
                Debug.Log("W1s2 1");
                return w1s2;
            case Enums.DifficultyLevel.W1_202:
                Debug.Log("W1s202");
                return w1s2;
            case Enums.DifficultyLevel.T_1:
                Debug.Log("宝箱１番");
                return w1s5;
            default:
                throw new ArgumentException("Invalid difficulty level");
        }
    }
}
