/*
 * Modal popup with buttons that open the game's website and its social service pages. It plays the
 * "Show" animation when created and the "Hide" animation on continue or the back key. It destroys
 * itself only once OnAnimEnded reports that "Hide" has finished.
 */
using UnityEngine;

public class SocialPopup : SOLDANO.IModalWindow, SOLDANO.BackKeyReceiver {

    public enum Action {
        Website = 0,
        Facebook,
        Twitter,
        Instagram,
        Discord,
        Reddit
    }

    public Animator animator;

    public static SocialPopup Spawn(RectTransform parent) {
        GameObject prefab = Game.Get().uiPrefabs.SocialPopupPrefab;

        GameObject go = GameObject.Instantiate(prefab);
        go.transform.SetParent(parent, false);

        SocialPopup res = go.GetComponent<SocialPopup>();
        return res;
    }

    protected override void Awake() {
        
        base.Awake();

        // Starts fully transparent, and the "Show" state played from its first frame brings it
        // into view.
        base.GetComponent<CanvasGroup>().alpha = 0.0f;
        this.animator.enabled = true;
        this.animator.Play("Show", -1, 0f);

        SOLDANO.BackStack.Register(this);
    }

    public void PlayUnwrap() {
        Game.Get().sounds.PlayModal(true);
    }

    public void OnSocialButton(int action) {

        // Integers outside the enum's range match no case, so the button does nothing.
        Action a = (Action)action;

        switch (a) {
            case Action.Website: Application.OpenURL("https://game.example"); break;
            case Action.Facebook: Application.OpenURL("https://www.facebook.com/examplegame/?ref=ingame"); break;
            case Action.Twitter: Application.OpenURL("https://twitter.com/example_game"); break;
            case Action.Instagram: Application.OpenURL("https://www.instagram.com/examplegame/"); break;
            case Action.Discord: Application.OpenURL("https://discord.gg/EXAMPLE"); break;
            case Action.Reddit: Application.OpenURL("https://game.example"); break;
        }
    }

    public void OnContinue() {
        Game.Get().sounds.PlayButtonTap();

        this.animator.Play("Hide", -1, 0f);
        Game.Get().sounds.PlayModal(false);
    }

    /// <summary>
    /// Only the end of "Hide" removes the popup, so the end of "Show" leaves it in place.
    /// </summary>
    public void OnAnimEnded(string animName) {
        if (animName == "Hide") {
            Destroy(this.gameObject);
        }
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        SOLDANO.BackStack.Unregister(this);
    }

    public void AndroidBackKey() {
        this.OnContinue();
    }
}
