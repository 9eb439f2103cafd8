/*
 * Plays background music, one-shot sound effects and looping sound effects through three
 * AudioSources held by one persistent instance. Awake keeps the first instance across scene loads,
 * hooks scene loading to PlaySceneBGM and reads saved volumes, which Start then applies to the
 * sources before starting the active scene's music. Music changes run as coroutines that fade the
 * current clip out over fadeDuration and the new one in. While isBGMStopped is set, PlaySceneBGM
 * does nothing. Volume setters clamp each value, apply it and save it under the PlayerPrefs keys
 * that LoadVolumeSettings reads back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake; any later instance destroys itself.
    /// </summary>
    public static AudioManager Instance { get; private set; }

    [Header("Audio Sources")]
    public AudioSource bgmSource;
    public AudioSource sfxSource;
    public AudioSource loopSfxSource;

    [Header("Audio Clips")]
    public List<AudioClip> bgmClips;
    public List<AudioClip> sfxClips;
    public List<AudioClip> loopSfxClips;

    [Header("Scene BGM Data")]
    public SceneBGMData sceneBGMData;

    [Header("Settings")]
    public float bgmVolume = 1f;
    public float sfxVolume = 1f;
    public float loopSfxVolume = 1f;
    public float fadeDuration = 1f;

    private AudioClip currentBGMClip = null;
    /// <summary>
    /// Set by StopBGM and cleared by PlayBGM. While true, scene loads leave the music silent until
    /// PlayBGM is called directly.
    /// </summary>
    public bool isBGMStopped = false;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
            // Each later scene load picks that scene's music; the first scene is handled in Start.
            SceneManager.sceneLoaded += (scene, mode) => PlaySceneBGM(scene.name);
        }
        else
        {
            Destroy(gameObject);
            // Returning here keeps a duplicate from reading settings before it is destroyed.
            return;
        }

        // Runs before Start, so the stored volumes are what Start assigns to the sources.
        LoadVolumeSettings();
    }

    private void Start()
    {
        bgmSource.volume = bgmVolume;
        sfxSource.volume = sfxVolume;
        loopSfxSource.volume = loopSfxVolume;
        bgmSource.loop = true;

        string currentSceneName = SceneManager.GetActiveScene().name;
        PlaySceneBGM(currentSceneName);
    }

    public void PlaySceneBGM(string sceneName)
    {
        if (isBGMStopped)
            return;

        if (sceneBGMData != null && sceneBGMData.sceneBGMList != null)
        {
            SceneBGM sceneBGM = sceneBGMData.sceneBGMList.Find(s => s.sceneName == sceneName);
            if (sceneBGM != null && sceneBGM.bgmClips != null && sceneBGM.bgmClips.Count > 0)
            {
                // If the playing clip is in the new scene's list, it keeps playing: when scenes A
                // and B both list clip X, moving from A to B does not restart X.
                if (currentBGMClip != null && sceneBGM.bgmClips.Contains(currentBGMClip))
                {
                    return;
                }

                // The integer overload excludes the upper bound, so a list of 3 yields index 0, 1
                // or 2.
                AudioClip selectedClip = sceneBGM.bgmClips[Random.Range(0, sceneBGM.bgmClips.Count)];
                PlayBGM(selectedClip);
            }
            else
            {
                // A scene with no entry or with an empty list fades the music out and sets
                // isBGMStopped.
                StopBGM();
            }
        }
        else
        {
            StopBGM();
        }
    }

    public void PlayBGM(string bgmName)
    {
        isBGMStopped = false;

        AudioClip clip = bgmClips.Find(bgm => bgm.name == bgmName);
        if (clip != null)
        {
            PlayBGM(clip);
        }
        else
        {
            Debug.LogWarning($"BGM '{bgmName}' not found in BGM clips list.");
        }
    }

    public void PlayBGM(AudioClip clip)
    {
        // Clearing the flag lets later scene loads pick music again.
        isBGMStopped = false;
        StartCoroutine(FadeAndPlayBGM(clip));
    }

    public void StopBGM()
    {
        isBGMStopped = true;
        StartCoroutine(FadeAndStopBGM());
    }

    public void PlaySFX(string sfxName)
    {
        AudioClip clip = sfxClips.Find(sfx => sfx.name == sfxName);
        if (clip != null)
        {
            // PlayOneShot scales by sfxVolume on top of a source volume set to the same value, so
            // 0.5 plays at 0.25.
            sfxSource.PlayOneShot(clip, sfxVolume);
        }
        else
        {
            Debug.LogWarning($"SFX '{sfxName}' not found in SFX clips list.");
        }
    }

    public void PlayLoopSFX(string loopSfxName)
    {
        AudioClip clip = loopSfxClips.Find(loopSfx => loopSfx.name == loopSfxName);
        if (clip != null)
        {
            loopSfxSource.clip = clip;
            loopSfxSource.loop = true;
            loopSfxSource.Play();
        }
        else
        {
            Debug.LogWarning($"Loop SFX '{loopSfxName}' not found in Loop SFX clips list.");
        }
    }

    public void StopLoopSFX()
    {
        if (loopSfxSource.isPlaying)
        {
            loopSfxSource.Stop();
        }
    }

    public void PlaySFXMultipleTimes(string sfxName, int repeatCount, float interval)
    {
        AudioClip clip = sfxClips.Find(sfx => sfx.name == sfxName);
        if (clip != null)
        {
            StartCoroutine(PlaySFXRepeatedly(clip, repeatCount, interval));
        }
        else
        {
            Debug.LogWarning($"SFX '{sfxName}' not found in SFX clips list.");
        }
    }

    private IEnumerator PlaySFXRepeatedly(AudioClip clip, int repeatCount, float interval)
    {
        // A repeatCount of 0 or less plays nothing. The wait also follows the last play, so 3
        // plays at 0.5 s take 1.5 s.
        for (int i = 0; i < repeatCount; i++)
        {
            sfxSource.PlayOneShot(clip, sfxVolume);
            yield return new WaitForSeconds(interval);
        }
    }

    public void SetBGMVolume(float volume)
    {
        // Range 0 to 2; the key matches the one LoadVolumeSettings reads.
        bgmVolume = Mathf.Clamp(volume, 0f, 2f);
        bgmSource.volume = bgmVolume;
        PlayerPrefs.SetFloat("BGMVolume", bgmVolume);
        PlayerPrefs.Save();
    }

    public void SetSFXVolume(float volume)
    {
        sfxVolume = Mathf.Clamp(volume, 0f, 2f);
        sfxSource.volume = sfxVolume;
        PlayerPrefs.SetFloat("SFXVolume", sfxVolume);
        PlayerPrefs.Save();
    }

    public void SetLoopSFXVolume(float volume)
    {
        loopSfxVolume = Mathf.Clamp(volume, 0f, 2f);
        loopSfxSource.volume = loopSfxVolume;
        PlayerPrefs.SetFloat("LoopSFXVolume", loopSfxVolume);
        PlayerPrefs.Save();
    }

    private void LoadVolumeSettings()
    {
        // Missing keys fall back to full volume 1.
        bgmVolume = PlayerPrefs.GetFloat("BGMVolume", 1f);
        sfxVolume = PlayerPrefs.GetFloat("SFXVolume", 1f);
        loopSfxVolume = PlayerPrefs.GetFloat("LoopSFXVolume", 1f);
    }

    private IEnumerator FadeAndPlayBGM(AudioClip newClip)
    {
        bgmSource.enabled = true;
        // The fade-out only happens when something is playing; otherwise the new clip starts at
        // once.
        if (bgmSource.isPlaying)
        {
            float t = 0f;
            while (t < fadeDuration)
            {
                // With fadeDuration 1 and t 0.25, volume is 0.75 × bgmVolume.
                bgmSource.volume = Mathf.Lerp(bgmVolume, 0f, t / fadeDuration);
                yield return null;
                t += Time.deltaTime;
            }
            bgmSource.Stop();
        }

        bgmSource.clip = newClip;
        bgmSource.Play();
        // Recorded for the same-clip check in PlaySceneBGM.
        currentBGMClip = newClip;

        float fadeInTime = 0f;
        while (fadeInTime < fadeDuration)
        {
            bgmSource.volume = Mathf.Lerp(0f, bgmVolume, fadeInTime / fadeDuration);
            yield return null;
            fadeInTime += Time.deltaTime;
        }
        // The loop exits before fadeInTime reaches fadeDuration, so the exact target is set here.
        bgmSource.volume = bgmVolume;
    }

    private IEnumerator FadeAndStopBGM()
    {
        // If nothing is playing, the clip and currentBGMClip are left as they were, though
        // isBGMStopped is already true.
        if (bgmSource.isPlaying)
        {
            for (float t = 0f; t < fadeDuration; t += Time.deltaTime)
            {
                bgmSource.volume = Mathf.Lerp(bgmVolume, 0f, t / fadeDuration);
                yield return null;
            }
            bgmSource.Stop();
            bgmSource.clip = null;
            currentBGMClip = null;
        }
    }
}

/// <summary>
/// Serializable so that scene-to-clips pairs can be edited inside the SceneBGMData list.
/// </summary>
[System.Serializable]
public class SceneBGM
{
    public string sceneName;
    public List<AudioClip> bgmClips;
}
