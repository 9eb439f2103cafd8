using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// ゲームの状態を持つ ScriptableObject を persistentDataPath に JSON で保存し、起動時に読み戻す
/// </summary>
public class ScriptableObjectManager : MonoBehaviour
{
    public static ScriptableObjectManager Instance { get; private set; }

    [SerializeField] private List<ScriptableObject> scriptableObjects = new List<ScriptableObject>();

    private void Awake()
    {
        // Duplicates are destroyed before loading, so a second copy never overwrites state already
        // in memory.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
        // Loading happens once, in the first instance's Awake, before other scripts use the
        // assets.
        LoadAllScriptableObjects();
    }

    public void SaveAllScriptableObjects()
    {
        // Does nothing if the directory already exists.
        Directory.CreateDirectory(Application.persistentDataPath);
        foreach (var so in scriptableObjects)
        {
            if (so != null)
            {
                File.WriteAllText(GetFilePath(so), JsonUtility.ToJson(so, true));
            }
        }
        Debug.Log("All ScriptableObjects saved.");
    }

    private void LoadAllScriptableObjects()
    {
        foreach (var so in scriptableObjects)
        {
            if (so != null && File.Exists(GetFilePath(so)))
            {
                // Overwrite keeps any field missing from the file at its current value instead of
                // resetting it.
                JsonUtility.FromJsonOverwrite(File.ReadAllText(GetFilePath(so)), so);
            }
        }
    }

    // アセット名（同じ型のアセットが複数あるため）をファイル名にする
    private static string GetFilePath(ScriptableObject so)
    {
        // Two listed assets with the same name share one file, so the later one in the list wins
        // on save.
        string fileName = string.IsNullOrEmpty(so.name) ? so.GetType().Name : so.name;
        return Path.Combine(Application.persistentDataPath, fileName + ".json");
    }
}
