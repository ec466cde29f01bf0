/*
 * Fills one achievement tile. Unlocked items get a gold tint, their own icon, a white ribbon and a
 * click listener that plays a tap sound and opens details on the parent view. Locked items get
 * purple tints, the shared locked sprite and no click listener.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementItemView : MonoBehaviour
{   
    public Button button;
    public Image thumbBackground, thumbIcon;
    public RawImage ribbon;
    public Text shortName;
    public GameObject notification;

    private AchievementView parent;
    private GARROTIX.IAchievable item;

    private static Color unlockedColor = new Color(234f / 255f, 175f / 255f, 46f / 255f);
    private static Color lockedColor = new Color(82f / 255f, 60f / 255f, 102f / 255f);
    private static Color lockedRibbonColor = new Color(30f / 255f, 23f / 255f, 45f / 255f);

    public void Populate(GARROTIX.IAchievable item, AchievementView parent)
    {
        this.parent = parent;
        this.item = item;
        shortName.text = item.GetTitle();

        if (item.IsUnlocked())
        {            
            shortName.color = unlockedColor;
            thumbBackground.color = unlockedColor;
            thumbIcon.sprite = item.GetIcon();
            ribbon.color = Color.white;            
            button.onClick.AddListener(delegate () { 
                Game.Get().sounds.PlayButtonTap(); 
                parent.OnShowDetails(item, this); });
        }
        else
        {            
            shortName.color = lockedColor;
            thumbBackground.color = lockedColor;
            thumbIcon.sprite = Game.Get().endings.endingLockedSprite;
            ribbon.color = lockedRibbonColor;
        }

        RefreshNotification();
    }

    public void RefreshNotification()
    {
        // The notification badge shows only for items that are both unlocked and unseen; call this
        // after marking an item seen to hide the badge.
        notification.SetActive(item.IsUnlocked() && item.IsUnseen());
    }
}
