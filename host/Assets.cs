// The game's ScriptableObject assets, loaded once a run from Assets/Data/<name>.json, as the scenes' serialized fields hold them.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Host
{
    public static class Assets
    {
        private static readonly Dictionary<string, ScriptableObject> loaded = new Dictionary<string, ScriptableObject>();

        /// <summary>
        /// Without a name the type name is used, so each type has one default asset.
        /// </summary>
        public static T Get<T>(string name = null) where T : ScriptableObject
        {
            name ??= typeof(T).Name;
            // The bool test on so also rejects a destroyed Unity object, which is rebuilt. A
            // cached asset of another type under the same name makes the cast throw.
            if (loaded.TryGetValue(name, out var so) && so) return (T)so;
            var asset = ScriptableObject.CreateInstance<T>();
            asset.name = name;
            var file = Path.Combine(Application.dataPath, "Data", name + ".json");
            // A missing file still caches an empty asset, so the warning appears once per run.
            if (File.Exists(file)) JsonUtility.FromJsonOverwrite(File.ReadAllText(file), asset);
            else Debug.LogWarning($"asset {name} has no data file; it starts empty");
            loaded[name] = asset;
            return asset;
        }

        public static IEnumerable<ScriptableObject> All => loaded.Values;

        /// <summary>
        /// Later Gets build fresh assets from disk.
        /// </summary>
        public static void Clear() => loaded.Clear();
    }
}
