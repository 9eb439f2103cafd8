using UnityEngine;
using Fungus;

[CommandInfo("Custom",
             "Add Animation To Completed",
             "Adds an animation name to the CompletedAnimationsData ScriptableObject.")]
public class AddAnimationToCompletedCommand : Command
{
    [Tooltip("The ScriptableObject that stores completed animation names.")]
    public CompletedAnimationsData completedAnimationsData;

    [Tooltip("The name of the animation to add.")]
    public string animationName;

    /// <summary>
    /// Called when the command is executed.
    /// </summary>
    public override void OnEnter()
    {
        // Check if the required references are set
        if (completedAnimationsData != null && !string.IsNullOrEmpty(animationName))
        {
            // Add the animation name to the ScriptableObject
            completedAnimationsData.AddAnimation(animationName);
        }
        else
        {
            Debug.LogError("CompletedAnimationsData or animationName is not set.");
        }

        // Continue runs even when the data is missing, so a bad setup only logs an error and the
        // flowchart carries on.
        Continue(); // Continue execution to the next command
    }

    /// <summary>
    /// Gets the summary to display in the Flowchart editor.
    /// </summary>
    public override string GetSummary()
    {
        if (completedAnimationsData == null)
            return "Error: CompletedAnimationsData is not assigned.";

        if (!string.IsNullOrEmpty(animationName))
            return animationName;

        return "No animation name set.";
    }

    /// <summary>
    /// Resets the command data.
    /// </summary>
    public override void OnReset()
    {
        completedAnimationsData = null;
        animationName = "";
    }
}
