/*
 * Fungus command that raises the affinity stored in an AffinityData asset by a set amount and then
 * continues. When a situation title is given, it also adds or increments that entry in a
 * SituationTracker asset. Both asset references are required, and the summary and button colour
 * are only for display in the Flowchart editor.
 */
using Fungus;
using UnityEngine;

[CommandInfo("Custom",
             "Anim Complete",
             "Increases the affinity by a specified amount and updates the situation tracker.")]
public class AnimComplete : Command
{
    [Tooltip("The amount to increase the affinity.")]
    public int affinityAmount;

    [Tooltip("Reference to the AffinityData ScriptableObject.")]
    public AffinityData affinityData;

    [Tooltip("Reference to the SituationTracker ScriptableObject.")]
    public SituationTracker situationTracker;

    [Tooltip("The title of the situation to update in the SituationTracker.")]
    public string situationTitle;

    /// <summary>
    /// Called when the command is executed.
    /// </summary>
    public override void OnEnter()
    {
        // Both references are checked before anything changes, so a missing SituationTracker also
        // leaves affinity untouched; each failure logs an error and still continues the block.
        if (affinityData == null)
        {
            Debug.LogError("AffinityData is not assigned.");
            Continue();
            return;
        }

        if (situationTracker == null)
        {
            Debug.LogError("SituationTracker is not assigned.");
            Continue();
            return;
        }

        affinityData.IncreaseAffinity(affinityAmount);
        Debug.Log($"Affinity increased by {affinityAmount}. Current affinity: {affinityData.currentAffinity}");

        // An empty or null title skips the tracker, while the affinity increase above still
        // stands.
        if (!string.IsNullOrEmpty(situationTitle))
        {
            situationTracker.AddOrIncrementSituation(situationTitle);
            Debug.Log($"Situation '{situationTitle}' updated in the tracker.");
        }

        Continue();
    }

    /// <summary>
    /// Gets the summary that is displayed in the Flowchart editor.
    /// </summary>
    public override string GetSummary()
    {
        if (affinityData == null)
            return "Error: AffinityData is not assigned.";

        return $"Increase affinity by {affinityAmount}, Situation: {situationTitle}";
    }

    public override Color GetButtonColor()
    {
        return new Color32(184, 210, 235, 255);
    }
}
