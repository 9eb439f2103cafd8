/*
 * Holds a WorldProgressManager reference for testing and adds no behaviour.
 */
using UnityEngine;

/// <summary>
/// WorldProgressManagerのテスト用スクリプト
/// </summary>
public class TestWorldProgressManager : MonoBehaviour
{
    public WorldProgressManager worldProgressManager;
}
