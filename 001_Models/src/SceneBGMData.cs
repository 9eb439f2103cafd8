/*
 * Editor-created asset listing which music clips belong to each scene.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "SceneBGMData", menuName = "Audio/Scene BGM Data")]
public class SceneBGMData : ScriptableObject
{
    public List<SceneBGM> sceneBGMList;
}
