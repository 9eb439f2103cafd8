/*
 * Fungus command that reads the current affinity from an AffinityData asset and compares it with a
 * fixed value using the chosen comparison. The flowchart then moves on to the next command
 * whichever way the comparison comes out. The editor summary shows the comparison and its value,
 * and the command reports no link to any Fungus variable.
 */
using UnityEngine;
using Fungus;

[CommandInfo("Affinity",
             "Affinity Condition",
             "Performs conditional logic based on the player's affinity.")]
public class AffinityConditionCommand : Command
{
    public enum ComparisonType
    {
        GreaterThanOrEqual,
        LessThanOrEqual,
        EqualTo
    }

    public AffinityData affinityData;
    public int conditionAffinityValue;
    public ComparisonType comparisonType;

    public override void OnEnter()
    {
        bool conditionMet = false;

        // Get the current affinity value from the affinity data
        int currentAffinity = affinityData.currentAffinity;

        // Example: with currentAffinity 7 and conditionAffinityValue 5, GreaterThanOrEqual gives
        // true, LessThanOrEqual gives false and EqualTo gives false.
        switch (comparisonType)
        {
            case ComparisonType.GreaterThanOrEqual:
                conditionMet = currentAffinity >= conditionAffinityValue;
                break;
            case ComparisonType.LessThanOrEqual:
                conditionMet = currentAffinity <= conditionAffinityValue;
                break;
            case ComparisonType.EqualTo:
                conditionMet = currentAffinity == conditionAffinityValue;
                break;
        }

        if (conditionMet)
        {
            Continue();
        }
        else
        {
            Continue(); // 条件を満たさない場合でもContinueを呼ぶべき
        }
    }

    public override string GetSummary()
    {
        return $"Affinity {comparisonType} {conditionAffinityValue}";
    }

    /// <summary>
    /// This command references no variable.
    /// </summary>
    public override bool HasReference(Variable variable)
    {
        return false;
    }
}
