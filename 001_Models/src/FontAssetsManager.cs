/*
 * Keeps a single FontAssetsManager alive across scene loads and exposes it through Instance. Any
 * later copy destroys its own GameObject in Awake, so its FontAssets is never reachable through
 * Instance.
 */
using UnityEngine;

public class FontAssetsManager : MonoBehaviour
{
    public static FontAssetsManager Instance { get; private set; }
    public FontSettings FontAssets; // フォントアセットの設定

    private void Awake()
    {
        // シングルトンインスタンスを確保するためのコード
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject); // オブジェクトをシーン切り替え時に破棄しないようにする
        }
        else
        {
            Destroy(gameObject); // 既にインスタンスが存在する場合は破棄する
        }
    }
}
