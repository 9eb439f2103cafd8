/*
 * A lazily created singleton MonoBehaviour gives plain classes an object on which to start
 * coroutines.
 */
using UnityEngine;

public class CoroutineRunner : MonoBehaviour
{
    private static CoroutineRunner _instance;

    public static CoroutineRunner Instance
    {
        get
        {
            // Unity's overloaded null check is also true after the object is destroyed, so a fresh
            // runner is created then.
            if (_instance == null)
            {
                var obj = new GameObject("CoroutineRunner");
                _instance = obj.AddComponent<CoroutineRunner>();
                DontDestroyOnLoad(obj); // シーンを跨いで持続するように設定
            }
            return _instance;
        }
    }
}
