/*
 * Fungus command that runs a fade in, fade out or BrackOut on a FadeInOut controller through a
 * coroutine, and continues only when that work is done. The coroutine handle is kept so that a new
 * entry, an exit or a stopped block can halt it.
 */
using UnityEngine;
using Fungus;
using System.Collections;

[CommandInfo("Custom",
             "FadeInOut Command",
             "Handles fade in, fade out, and BrackOut actions.")]
public class FadeInOutCommand : Command
{
    public enum FadeType
    {
        FadeIn,
        FadeOut,
        BrackOut
    }

    public FadeType fadeAction;
    public FadeInOut fadeInOutController;
    public float maxAlpha = 1f;

    private Coroutine runningCoroutine;

    public override void OnEnter()
    {
        if (fadeInOutController == null)
        {
            Debug.LogError("FadeInOutスクリプトの参照が設定されていません。");
            Continue();
            return;
        }

        // Halts any earlier run first, so only one coroutine from this command drives the
        // controller and calls Continue.
        if (runningCoroutine != null)
        {
            StopCoroutine(runningCoroutine);
            runningCoroutine = null;
        }

        runningCoroutine = StartCoroutine(HandleFade());
    }

    private IEnumerator HandleFade()
    {
        if (fadeAction == FadeType.FadeOut)
        {
            // Fade is polled once per frame until it returns true; FadeOut uses maxAlpha as its
            // target, while FadeIn always passes 1.
            while (!fadeInOutController.Fade(true, maxAlpha))
            {
                yield return null;
            }
        }
        else if (fadeAction == FadeType.FadeIn)
        {
            while (!fadeInOutController.Fade(false, 1f))
            {
                yield return null;
            }
        }
        else if (fadeAction == FadeType.BrackOut)
        {
            // BrackOut is a single call with no wait, so Continue follows in the same frame.
            fadeInOutController.BrackOut(maxAlpha); // maxAlphaを渡す
        }

        Continue();
    }

    public override void OnExit()
    {
        if (runningCoroutine != null)
        {
            StopCoroutine(runningCoroutine);
            runningCoroutine = null;
        }
    }

    public override void OnStopExecuting()
    {
        if (runningCoroutine != null)
        {
            StopCoroutine(runningCoroutine);
            runningCoroutine = null;
        }
    }

    public override string GetSummary()
    {
        if (fadeInOutController == null)
            return "Error: No FadeInOut controller selected";

        return $"{fadeAction}";
    }

    public override void OnReset()
    {
        fadeInOutController = null;
    }
}
