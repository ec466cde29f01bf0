using UnityEngine;
using UnityEngine.UI;
using GARROTIX;

// A deed sent someone to the stake; with doEndDay the burning takes the rest of the work day.
public class BurnOnStakePopup : AnimatedPopup
{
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
    }
}
