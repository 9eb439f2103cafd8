/*
 * Fungus command that hides the active SayDialog, then waits either a fixed number of seconds or
 * for a click or new touch before continuing. The wait runs in a coroutine whose handle and click
 * flag are cleared on exit or when the block stops, so a later entry starts fresh.
 */
using UnityEngine;
using Fungus;
using System.Collections;

[CommandInfo("UI",
             "Hide Say Dialog",
             "Hides the SayDialog and waits for a click or a specified time before continuing.")]
public class HideSayDialogCommand : Command
{
    public bool autoProceed = false;
    public float waitTime = 2f; // autoProceedがfalseの場合はクリック待ち
    private bool isClicked = false;
    private Coroutine runningCoroutine;

    public override void OnEnter()
    {
        // The dialog is only deactivated here; nothing in this command turns it back on.
        SayDialog.GetSayDialog().gameObject.SetActive(false);

        // クリック状態をリセット
        isClicked = false;

        // autoProceedの状態に応じて処理を切り替え
        if (autoProceed)
        {
            runningCoroutine = StartCoroutine(WaitForTime());
        }
        else
        {
            runningCoroutine = StartCoroutine(WaitForClick());
        }
    }

    private IEnumerator WaitForTime()
    {
        // WaitForSeconds uses scaled time, so a timeScale of 0 holds the command here.
        yield return new WaitForSeconds(waitTime);
        Continue();
    }

    private IEnumerator WaitForClick()
    {
        // A touch already held on entry (the tap that advanced the previous dialog) counts only
        // after it is lifted and a new one begins.
        bool touchHeld = Input.touchCount > 0;
        while (!isClicked)
        {
            if (Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && !touchHeld))
            {
                isClicked = true;
            }
            // touchHeld is refreshed after each check, so every frame compares against the touch
            // state of the frame before.
            touchHeld = Input.touchCount > 0;
            yield return null;
        }

        Continue();
    }

    public override void OnExit()
    {
        // コルーチンをリセット
        if (runningCoroutine != null)
        {
            StopCoroutine(runningCoroutine);
            runningCoroutine = null;
        }

        // クリック状態をリセット
        isClicked = false;
    }

    public override void OnStopExecuting()
    {
        if (runningCoroutine != null)
        {
            StopCoroutine(runningCoroutine);
            runningCoroutine = null;
        }

        // クリック状態をリセット
        isClicked = false;
    }

    public override string GetSummary()
    {
        if (autoProceed)
            return $"Hides the SayDialog and waits for {waitTime} seconds before continuing.";
        else
            return "Hides the SayDialog and waits for a click before continuing.";
    }
}
