using UnityEngine;
using SOLDANO;

// A modal popup that plays "Show" when it opens and "Hide" when closed (by its button or the back key),
// and is gone when "Hide" ends.
public abstract class AnimatedPopup : IModalWindow, BackKeyReceiver
{
    public Animator animator;

    protected override void Awake()
    {
        base.Awake();

        animator.enabled = true;
        animator.Play("Show", -1, 0f);

        BackStack.Register(this);
    }

    public void OnContinue()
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
        OnContinue();
    }
}
