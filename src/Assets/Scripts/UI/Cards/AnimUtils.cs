using System.Collections;
using UnityEngine;

public static class AnimUtils
{
    // Plays the state from its start and waits until it has run to its end.
    public static IEnumerator WaitForAnim(Animator animator, string stateName)
    {
        animator.enabled = true;
        animator.Play(stateName, -1, 0f);
        yield return null;

        for (; ; )
        {
            AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
            if (!info.IsName(stateName) || info.normalizedTime >= 1f)
                yield break;
            yield return null;
        }
    }
}
