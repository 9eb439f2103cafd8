/*
 * ScriptableObject asset, created from the Create menu, that holds three TextMeshPro font asset
 * references.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "FontSettings", menuName = "ScriptableObjects/FontSettings", order = 1)]
public class FontSettings : ScriptableObject
{
    public TMPro.TMP_FontAsset fontUntyped;
    public TMPro.TMP_FontAsset fontTyped;
    public TMPro.TMP_FontAsset fontCurrent;
}
