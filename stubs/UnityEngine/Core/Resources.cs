// Stand-in for UnityEngine.Resources: reads Assets/Resources (JSON in JsonUtility's shape for data, PNG for sprites).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path) => Load(path, typeof(Object));

        public static Object Load(string path, Type type)
        {
            if (loaded.TryGetValue((path, type), out var cached) && cached) return cached;
            string basePath = Path.Combine(Application.dataPath, "Resources", path);
            Object result = null;
            // A plain Load(path) with type Object never reads a .json asset here. Unity's untyped
            // Load returns the asset at that path whatever its type.
            if (File.Exists(basePath + ".json") && type != typeof(Object))
            {
                result = typeof(ScriptableObject).IsAssignableFrom(type)
                    ? ScriptableObject.CreateInstance(type)
                    : (Object)Activator.CreateInstance(type, true);
                JsonUtility.FromJsonOverwrite(File.ReadAllText(basePath + ".json"), result);
            }
            else if (File.Exists(basePath + ".png") && !typeof(ScriptableObject).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type))
            {
                var texture = Texture2D.FromPngFile(basePath + ".png");
                result = type == typeof(Texture2D) || type == typeof(Texture) ? texture
                    : (Object)Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100f);
            }
            if (result == null) return null;
            result.name = Path.GetFileName(path);
            loaded[(path, type)] = result;
            return result;
        }
    }
}
