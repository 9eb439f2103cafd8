using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// 選んだ難易度を DifficultyData に書き、フェードが終わったら Typing シーンへ移る
/// </summary>
public class DifficultySelector : MonoBehaviour
{
    public DifficultyData difficultyData;
    public FadeInOut fadeInOut;

    public void SelectDifficulty(Enums.DifficultyLevel level)
    {
        // Both fields are written before the coroutine starts, so the Typing scene sees them after
        // the load.
        difficultyData.selectedDifficulty = level;
        difficultyData.worldDifficulty = ToWorldDifficulty(level);
        StartCoroutine(LoadTypingScene());
    }

    // "W2_301" はワールド2のステージ3、World_0203 になる。それ以外は NONE
    private static WorldDifficulty ToWorldDifficulty(Enums.DifficultyLevel level)
    {
        string name = level.ToString();
        // Only positions 0, 1 and 3 are checked; characters 2, 4 and 5 may be anything.
        if (name.Length == 6 && name[0] == 'W' && char.IsDigit(name[1]) && char.IsDigit(name[3]))
        {
            var worldDifficulty = (WorldDifficulty)((name[1] - '0') * 100 + (name[3] - '0'));
            // A computed number with no matching enum member falls back to NONE instead of
            // producing an unnamed value.
            if (Enum.IsDefined(typeof(WorldDifficulty), worldDifficulty))
            {
                return worldDifficulty;
            }
        }
        return WorldDifficulty.NONE;
    }

    private IEnumerator LoadTypingScene()
    {
        if (fadeInOut != null)
        {
            // Fade is called each frame and re-sets the same target; it returns true once alpha
            // reaches 1. Without a fader the scene loads at once.
            while (!fadeInOut.Fade(true, 1f))
            {
                yield return null;
            }
        }
        SceneLoader.LoadScene(SceneNames.Typing);
    }
}
