/*
 * The game-over screen. Spawn instantiates the prefab under the game's root and fills in the
 * ending text, illustration and clip by ending id. A coroutine then removes the current person,
 * waits for the sin category bar, freezes it, plays the fatal category's death animation and
 * finally the Show animation. Animation ends drive the rest: after Show it reports the death and
 * enables Continue; OnClose runs the callback and plays Hide, and the end of Hide unfreezes the
 * bar, resets the thumb and destroys the screen.
 */
using GARROTIX;
using SOLDANO;
using System.Collections;
using LF.Cards;
using LF.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class EndGameScreen : MonoBehaviour
{
    public Animator animator;
    public CanvasGroup group;
    public Text reason;
    public Button continueBtn;

    [Space(10)]
    public Image illustration;
    public AudioSource player;

    private UnityAction onShowDone;
    private UnityAction onScreenDone;
    private Game game;
    private string endingID = "undefined";
    private DeadlySinCategory category;
    private SinCategoryThumb thumb;

    /// <summary>
    /// showDone runs when Show finishes, and callback runs when the player closes the screen,
    /// before Hide plays; category may be null, in which case no death animation is played.
    /// </summary>
    public static EndGameScreen Spawn(Game game, string endingID, DeadlySinCategory category, UnityAction showDone, UnityAction callback)
    {
        GameObject prefab = Game.Get().uiPrefabs.EndGamePrefab;
        GameObject newObj = Instantiate(prefab, game.rt);
        EndGameScreen screen = newObj.GetComponent<EndGameScreen>();
        screen.game = game;
        screen.category = category;
        screen.onShowDone = showDone;
        screen.onScreenDone = callback;
        screen.Populate(endingID);
        return screen;
    }

    void Populate(string endingID)
    {
        this.endingID = endingID;

        reason.text = game.endings.Get(endingID);
        // The animator stays off and the group stays transparent until the routine has finished
        // its preparation, and Continue stays locked until Show ends.
        animator.enabled = false;
        group.alpha = 0f;

        illustration.sprite = game.endings.GetIllustration(endingID);
        player.clip = game.endings.GetClip(endingID);

        StartCoroutine(DoShowRoutine());
        continueBtn.interactable = false;
    }

    public IEnumerator DoShowRoutine()
    {
        if (category != null)
        {
            thumb = game.topPanel.sinCategories.GetThumb(category);
        }

        // Waits for the current person to leave before the ending is shown.
        if (game.confessionary.current != null)
        {
            yield return game.confessionary.RemovePersonAsync();
        }

        yield return game.topPanel.sinCategories.WaitDisplayAll();
        // The bar stays frozen from here until the Hide animation ends.
        game.topPanel.sinCategories.SetFreeze(true);

        // Play the skull wiggle.
        if (thumb != null)
        {
            yield return AnimUtils.WaitForAnim(thumb.limitAnimation, "Death");
        }

        yield return new WaitForSeconds(0.66f);
        animator.enabled = true;
        animator.Play("Show");
    }

    /// <summary>
    /// Skips playback when there is no clip for this ending or sound is muted.
    /// </summary>
    public void PlaySound()
    {
        if (player.clip == null || game.sounds.muted)
            return;

        player.Play();
    }

    public void OnClose()
    {
        game.sounds.PlayButtonTap();

        if (onScreenDone != null)
            onScreenDone.Invoke();

        animator.Play("Hide");
    }

    /// <summary>
    /// Acts only on the Show and Hide names; any other name is ignored.
    /// </summary>
    public void OnAnimEnded(string animName)
    {
        if (animName == "Show")
        {
            game.tracker.SendDeathEvent(game, endingID);

            if (onShowDone != null)
            {
                onShowDone.Invoke();
            }

            continueBtn.interactable = true;

        }
        else if (animName == "Hide")
        {
            game.topPanel.sinCategories.SetFreeze(false);

            if (thumb != null)
            {
                thumb.ResetDeathGraphics();
            }
            Destroy(gameObject);
        }
    }
}
