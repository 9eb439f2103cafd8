/*
 * Fungus command that sets the localScale of a character's current portrait image to a chosen
 * vector and then continues; a missing character or portrait only logs and moves on.
 */
using Fungus;
using UnityEngine;
using UnityEngine.UI;

[CommandInfo("Custom",
             "Change Portrait Scale",
             "Changes the scale of the specified portrait.")]
public class ChangePortraitScale : Command
{
    [Tooltip("The character whose portrait scale you want to change.")]
    public Character character;

    [Tooltip("The new scale for the portrait.")]
    public Vector3 newScale = new Vector3(1.2f, 1.2f, 1.2f);

    public override void OnEnter()
    {
        if (character == null)
        {
            Debug.LogError("Character is not assigned.");
            Continue();
            return;
        }

        // The ?. yields null when the character state holds no portrait image, which leads to the
        // warning branch.
        GameObject portraitObject = character.State.portraitImage?.gameObject;

        if (portraitObject != null)
        {
            // The scale is replaced outright rather than multiplied, so running the command twice
            // with 1.2 leaves the portrait at 1.2.
            portraitObject.transform.localScale = newScale;

            Debug.Log($"Changed portrait scale of {character.name} to {newScale}");
        }
        else
        {
            Debug.LogWarning("Portrait object not found for the character.");
        }

        Continue();
    }

    public override string GetSummary()
    {
        if (character == null)
            return "No character assigned.";

        return $"Change {character.name}'s portrait scale to {newScale}";
    }

    public override Color GetButtonColor()
    {
        return new Color32(184, 210, 235, 255);
    }
}
