using UnityEngine;

namespace GARROTIX
{
    /* An entry of the achievements screen: an ending, a deck or a story character. */
    public interface IAchievable
    {
        string GetTitle();
        string GetDescription();
        Sprite GetIcon();
        string GetReward();
        bool IsUnlocked();
        /// <summary>
        /// Together with IsUnlocked, this decides whether the notification dot shows.
        /// </summary>
        bool IsUnseen();
        void SetSeen();
    }
}
