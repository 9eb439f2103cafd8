/*
 * Fungus command that only continues at once, marking where a random block ends; its summary text
 * and button colour appear in the editor.
 */
using Fungus;
using UnityEngine;

[CommandInfo("Custom",
             "End Random Execute",
             "Marks the end of the random execution block.")]
public class EndRandomExecute : Command
{
    public override void OnEnter()
    {
        // 実際にはRandomExecute内で処理されるため、ここではContinueを呼び出すだけ
        Continue();
    }

    public override string GetSummary()
    {
        return "ランダム実行の終了を示します。";
    }

    public override Color GetButtonColor()
    {
        return new Color32(235, 156, 94, 255);
    }
}
