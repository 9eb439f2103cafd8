/*
 * Keeps the BGM and SFX sliders in step with AudioManager. On start each slider takes the
 * manager's current volume, then every slider move is passed to the matching setter, and the
 * listeners are removed when this object is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class AudioVolumeSliderController : MonoBehaviour
{
    [Header("UI Elements")]
    public Slider bgmVolumeSlider;
    public Slider sfxVolumeSlider;

    private void Start()
    {
        // BGMスライダーの値をAudioManagerのBGM音量に設定
        if (bgmVolumeSlider != null && AudioManager.Instance != null)
        {
            // The value is set before the listener is added, so this initial sync does not call
            // SetBGMVolume back. The same order holds for the SFX slider below.
            bgmVolumeSlider.value = AudioManager.Instance.bgmVolume;
            bgmVolumeSlider.onValueChanged.AddListener(OnBGMVolumeChanged); // スライダーの操作時に音量を更新
        }

        // SEスライダーの値をAudioManagerのSE音量に設定
        if (sfxVolumeSlider != null && AudioManager.Instance != null)
        {
            sfxVolumeSlider.value = AudioManager.Instance.sfxVolume;
            sfxVolumeSlider.onValueChanged.AddListener(OnSFXVolumeChanged); // スライダーの操作時に音量を更新
        }
    }

    private void OnBGMVolumeChanged(float value)
    {
        // AudioManagerで音量を変更
        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.SetBGMVolume(value);
        }
    }

    private void OnSFXVolumeChanged(float value)
    {
        // AudioManagerで音量を変更
        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.SetSFXVolume(value);
        }
    }

    /// <summary>
    /// Removes the same method-group listeners that Start added. A slider that was skipped in Start
    /// just has nothing to remove.
    /// </summary>
    private void OnDestroy()
    {
        // イベントリスナーを解除
        if (bgmVolumeSlider != null)
        {
            bgmVolumeSlider.onValueChanged.RemoveListener(OnBGMVolumeChanged);
        }

        if (sfxVolumeSlider != null)
        {
            sfxVolumeSlider.onValueChanged.RemoveListener(OnSFXVolumeChanged);
        }
    }
}
