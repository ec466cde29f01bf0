using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using SOLDANO;

// A parish improvement: announced when its deck unlocks, or shown again ("dry") from the parish view.
public class ImprovementPopup : IModalWindow, BackKeyReceiver
{
    public Animator animator;
    public Image icon;
    public Text title;
    public Text description;

    public static IEnumerator DoRoutine(Game game, GameDeckDefinition deck)
    {
        ImprovementPopup popup = Spawn(game.rt, deck);
        game.sounds.PlayImprovement();
        while (popup != null)
        {
            yield return null;
        }
    }

    public static ImprovementPopup SpawnDry(RectTransform parent, GameDeckDefinition deck)
    {
        ImprovementPopup popup = Spawn(parent, deck);
        Game.Get().sounds.PlayImprovementDing();
        return popup;
    }

    static ImprovementPopup Spawn(RectTransform parent, GameDeckDefinition deck)
    {
        GameObject prefab = Game.Get().uiPrefabs.ImprovementPopupPrefab;
        GameObject go = Instantiate(prefab, parent);
        ImprovementPopup popup = go.GetComponent<ImprovementPopup>();
        popup.icon.sprite = deck.icon;
        popup.title.text = deck.improvementName;
        popup.description.text = deck.unlockMessage;
        return popup;
    }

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
