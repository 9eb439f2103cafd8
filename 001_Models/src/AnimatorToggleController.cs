/*
 * Keeps two flags, isG and isN, that the G and N keys flip, and pushes each change as a bool
 * parameter of the same name to the listed Animators.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimatorToggleController : MonoBehaviour
{
    [Tooltip("操作するアニメーターのリスト")]
    public List<Animator> animators = new List<Animator>();

    public bool isG = true;
    public bool isN = false;

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.N))
        {
            isN = !isN;
            ToggleAnimatorBool("isN", isN);
        }

        if (Input.GetKeyDown(KeyCode.G))
        {
            isG = !isG;
            ToggleAnimatorBool("isG", isG);
        }
    }

    public void ToggleAnimatorBool(string parameterName, bool value)
    {
        foreach (var animator in animators)
        {
            if (animator != null)
            {
                var clipInfo = animator.GetCurrentAnimatorClipInfo(0);
                // Only animators whose current layer-0 clip name contains "loop" receive the
                // value. Others are skipped and keep their old parameter until a later call.
                if (clipInfo.Length > 0 && clipInfo[0].clip.name.Contains("loop"))
                {
                    animator.SetBool(parameterName, value);
                }

            }
        }
    }
}
