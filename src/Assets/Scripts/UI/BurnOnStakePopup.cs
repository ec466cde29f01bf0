using UnityEngine;
using UnityEngine.UI;
using GARROTIX;
using SOLDANO;

// A deed sent someone to the stake; with doEndDay the burning takes the rest of the work day.
public class BurnOnStakePopup : IModalWindow, BackKeyReceiver
{
    public Animator animator;
    public Text content;

    public static BurnOnStakePopup Spawn(RectTransform parent, string text, bool doEndDay)
    {
        GameObject prefab = Game.Get().uiPrefabs.BurnOnStakePopupPrefab;
        GameObject go = Instantiate(prefab, parent);
        BurnOnStakePopup popup = go.GetComponent<BurnOnStakePopup>();
        popup.content.text = text;

        if (doEndDay)
        {
            GameTime time = Game.Get().time;
            if (time.lastTriggeredEvent != GameTime.Event.OnDayEnded)
            {
                time.JumpToEndOfWork();
                time.SetPaused(true);
            }
        }
        return popup;
    }

    protected override void Awake()
    {
        base.Awake();

        Game.Get().sounds.PlayBurnOnStake();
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
