using UnityEngine;
using UnityEngine.UI;
using SOLDANO;

public class InfoPopup : IModalWindow, BackKeyReceiver
{
    public Animator animator;
    public Text content;

    public static InfoPopup Spawn(RectTransform parent, string text)
    {
        GameObject prefab = Game.Get().uiPrefabs.InfoPopupPrefab;
        GameObject go = Instantiate(prefab, parent);
        InfoPopup popup = go.GetComponent<InfoPopup>();
        popup.content.text = text;
        return popup;
    }

    protected override void Awake()
    {
        base.Awake();

        Game.Get().sounds.PlayModal(true);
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
