/*
 * Keeps player HP recovering over time and briefly slides an HP gauge into view whenever HP
 * changes. On Start it applies offline recovery from a time saved at quit, unless the previous
 * scene was one of two named scenes. It then starts two coroutines: one adds 1 HP every
 * recoveryInterval seconds while HP is below the maximum, and one updates a countdown text each
 * second. HP change events go through UpdateHPAndGauge, which ignores a repeat of the last seen
 * value.
 */
using System;
using System.Collections;
using System.Text;
using TMPro;
using UnityEngine;
using DG.Tweening;

public class HPRecoveryManager : MonoBehaviour
{
    public PlayerStatusData playerStatusData;
    public GaugeController gaugeController;
    public TMP_Text hpDisplayText;
    public TMP_Text recoveryTimerText;
    public RectTransform hpGaugeRect;

    public float slideDuration = 0.5f;
    public float displayDuration = 2.0f;
    /// <summary>
    /// 180 seconds between passive heals, the same rate of one HP per three minutes that
    /// CheckForRecoveryOnStart applies offline.
    /// </summary>
    private float recoveryInterval = 180f;

    private Coroutine recoveryCoroutine;
    private Coroutine timerCoroutine;
    private float recoveryStartTime;

    private Vector2 hiddenPosition;
    private Vector2 visiblePosition;

    private const string LastSaveTimeKey = "LastSaveTime";
    private int lastHP;

    void Start()
    {
        // GaugeControllerの初期設定
        gaugeController.SetMaxHP(playerStatusData.maxhp);
        gaugeController.SetHPWithoutAnimation(playerStatusData.hp);

        UpdateHPDisplay();

        float gaugeHeight = hpGaugeRect.rect.height;
        // Hidden means moved up by one gauge height from the visible spot at anchored position (0,
        // 0).
        hiddenPosition = new Vector2(0, gaugeHeight);
        visiblePosition = new Vector2(0, 0);
        hpGaugeRect.anchoredPosition = hiddenPosition;

        // Check for applicable scenes to determine whether to call CheckForRecoveryOnStart
        string previousSceneName = SceneTracker.Instance != null ? SceneTracker.Instance.PreviousSceneName : "";
        if (previousSceneName != "Nanido" && previousSceneName != "Typing")
        {
            CheckForRecoveryOnStart();
        }
        else
        {
            Debug.Log("Skipped HP recovery because previous scene was " + previousSceneName);
        }

        // Recorded after any offline heal, so later change events compare against the value Start
        // ended with.
        lastHP = playerStatusData.hp;

        // Reference time for the countdown, taken as RecoverHPOverTime starts so both count from
        // the same moment.
        recoveryStartTime = Time.time;
        recoveryCoroutine = StartCoroutine(RecoverHPOverTime());
        timerCoroutine = StartCoroutine(UpdateRecoveryTimer());

        // HPの更新
        playerStatusData.OnHPChanged += OnHPChanged;
    }

    private void OnHPChanged(int newHP)
    {
        UpdateHPAndGauge(newHP);
    }

    // Startの際に最終記録時間から計算して回復を行う
    void CheckForRecoveryOnStart()
    {
        if (PlayerPrefs.HasKey(LastSaveTimeKey))
        {
            DateTime lastSaveTime = DateTime.Parse(PlayerPrefs.GetString(LastSaveTimeKey));
            // The saved time is used once, so entering this scene again does not heal the same
            // offline minutes twice.
            PlayerPrefs.DeleteKey(LastSaveTimeKey);
            TimeSpan elapsedTime = DateTime.Now - lastSaveTime;
            // Whole minutes only: 10 minutes 50 seconds gives 10, and 10 / 3 = 3 HP.
            int minutesPassed = (int)elapsedTime.TotalMinutes;

            int recoveryAmount = minutesPassed / 3; // 3分ごとに1回復
            if (recoveryAmount > 0)
            {
                playerStatusData.hp = Mathf.Min(playerStatusData.hp + recoveryAmount, playerStatusData.maxhp);
                UpdateHPAndGauge(playerStatusData.hp);
            }
        }
    }

    IEnumerator RecoverHPOverTime()
    {
        while (true)
        {
            yield return new WaitForSeconds(recoveryInterval);
            if (playerStatusData.hp < playerStatusData.maxhp)
            {
                playerStatusData.hp += 1;
            }
        }
    }

    void UpdateHPAndGauge(int newHP)
    {
        if (newHP != lastHP)
        {
            // Each distinct change starts its own slide-in, update, wait, slide-out sequence.
            StartCoroutine(HandleHPGaugeDisplay(newHP));
            lastHP = newHP;
        }
    }

    IEnumerator HandleHPGaugeDisplay(int newHP)
    {
        SlideHPGauge(true);
        gaugeController.UpdateHP(newHP);
        UpdateHPDisplay();

        yield return new WaitForSeconds(displayDuration);

        SlideHPGauge(false);
    }

    // スライドのアニメーションにはDOTweenを使用する
    private void SlideHPGauge(bool slideIn)
    {
        Vector2 targetPosition = slideIn ? visiblePosition : hiddenPosition;

        // DOAnchorPos tweens anchoredPosition to the target over slideDuration seconds.
        hpGaugeRect.DOAnchorPos(targetPosition, slideDuration).SetEase(Ease.OutCubic);
    }

    void UpdateHPDisplay()
    {
        if (hpDisplayText != null)
        {
            hpDisplayText.text = $"HP: {playerStatusData.hp} / {playerStatusData.maxhp}";
        }
    }

    IEnumerator UpdateRecoveryTimer()
    {
        while (true)
        {
            if (playerStatusData.hp < playerStatusData.maxhp)
            {
                // The countdown runs from the start of RecoverHPOverTime, so it reaches zero as
                // that coroutine adds HP.
                TimeSpan timeLeft = TimeSpan.FromSeconds(recoveryInterval - ((Time.time - recoveryStartTime) % recoveryInterval));
                recoveryTimerText.text = $"{timeLeft.Minutes:D2}:{timeLeft.Seconds:D2}";
            }
            else
            {
                // At full HP the countdown text is blank.
                recoveryTimerText.text = "";
            }
            yield return new WaitForSeconds(1f);
        }
    }

    void OnApplicationQuit()
    {
        // Stores the quit time as text; CheckForRecoveryOnStart parses it on the next Start.
        PlayerPrefs.SetString(LastSaveTimeKey, DateTime.Now.ToString());
        PlayerPrefs.Save();
    }

    void OnDestroy()
    {
        if (recoveryCoroutine != null)
        {
            StopCoroutine(recoveryCoroutine);
        }

        if (timerCoroutine != null)
        {
            StopCoroutine(timerCoroutine);
        }

        playerStatusData.OnHPChanged -= OnHPChanged;
    }
}
