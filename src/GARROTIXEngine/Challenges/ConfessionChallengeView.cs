/*
 * Shows a short-lived result banner for one confession challenge. Spawn instantiates the prefab
 * under the game's root transform and fills its texts from the latest active challenge with the
 * given id. Start then plays Show, holds for holdTime seconds, plays Hide and destroys the banner.
 * When no such challenge is active, Populate logs a warning and destroys the banner instead.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using GARROTIX;

// The banner after each confession of a confession challenge: the answer's message and the progress.
public class ConfessionChallengeView : MonoBehaviour
{
    public Animator animator;
    public Text message;
    public Text target;
    public Text confessed;
    public Text chancesLeft;
    public GameObject succeeded;
    public GameObject failed;

    const float holdTime = 1.5f;

    public static ConfessionChallengeView Spawn(Game game, string challengeId)
    {
        GameObject prefab = game.uiPrefabs.ConfessionChallengeViewPrefab;
        GameObject go = Instantiate(prefab, game.rt);
        ConfessionChallengeView view = go.GetComponent<ConfessionChallengeView>();
        // FindLast picks the most recently added of several active challenges that share the id;
        // if none matches it gives null, which Populate handles.
        view.Populate(game.challenges.activeConfessionChallenges.FindLast(x => x.id == challengeId));
        return view;
    }

    void Populate(ConfessionChallenge challenge)
    {
        if (challenge == null)
        {
            Debug.LogWarning("[ConfessionChallengeView] No active confession challenge.");
            Destroy(gameObject);
            return;
        }

        var node = challenge.node;
        message.text = challenge.lastDecision ? node.forgiveMessage : node.punishMessage;

        if (challenge.HasForgiveTarget())
            target.text = challenge.forgiveness + "/" + node.forgiveRequirement;
        else
            target.text = challenge.punishment + "/" + node.punishRequirement;

        confessed.text = challenge.GetConfessed() + "/" + node.confessionCount;
        // A negative count from OpposedConfessionsUntilFailure is shown as 0.
        chancesLeft.text = string.Empty + Mathf.Max(0, challenge.OpposedConfessionsUntilFailure());

        // Success needs both the forgiveness and the punishment requirement met, so a finished
        // challenge shows exactly one of the two markers and an unfinished one shows neither.
        bool success = challenge.forgiveness >= node.forgiveRequirement && challenge.punishment >= node.punishRequirement;
        succeeded.SetActive(challenge.isFinished && success);
        failed.SetActive(challenge.isFinished && !success);
    }

    void Start()
    {
        StartCoroutine(Routine());
    }

    IEnumerator Routine()
    {
        yield return AnimUtils.WaitForAnim(animator, "Show");
        yield return new WaitForSeconds(holdTime);
        yield return AnimUtils.WaitForAnim(animator, "Hide");
        Destroy(gameObject);
    }
}
