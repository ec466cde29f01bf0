using UnityEngine;
using SOLDANO;

// Asks whether to leave the game (the back key on the main menu or with someone in the confessional).
public class ExitConfirmationPopup : IModalWindow, BackKeyReceiver
{
    public Animator animator;

    public static ExitConfirmationPopup Spawn(RectTransform parent)
    {
        GameObject prefab = Game.Get().uiPrefabs.VayaConDios;
        GameObject go = Instantiate(prefab, parent);
        return go.GetComponent<ExitConfirmationPopup>();
    }

    protected override void Awake()
    {
        base.Awake();

        Game.Get().sounds.PlayModal(true);
        animator.enabled = true;
        animator.Play("Show", -1, 0f);

        BackStack.Register(this);
    }

    public void OnQuit()
    {
        Game.Get().sounds.PlayButtonTap();
        Application.Quit();
    }

    public void OnStay()
    {
        Game.Get().sounds.PlayButtonTap();
        Game.Get().sounds.PlayModal(false);
        animator.Play("Hide", -1, 0f);
    }

    public void OnAnimEnded(string animName)
    {
        if (animName == "Hide")
        {
            Destroy(gameObject);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        BackStack.Unregister(this);
    }

    public void AndroidBackKey()
    {
        OnStay();
    }
}
