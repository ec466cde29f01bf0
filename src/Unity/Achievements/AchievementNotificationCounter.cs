using System.Collections.Generic;

namespace GARROTIX
{
    public static class AchievementNotificationCounter
    {
        /* True while an unlocked ending, deck or story character has not been seen yet. */
        public static bool HasUnseenAchievements(Game game)
        {
            // Missing managers are skipped, so this can run before they exist and returns false
            // then.
            var items = new List<IAchievable>();
            if (game.endings != null && game.endings.endings != null)
                items.AddRange(game.endings.endings.Values);
            if (game.decks != null)
                items.AddRange(game.decks.decks.Values);
            if (game.storyCharManager != null)
                items.AddRange(game.storyCharManager.characters);
            return items.Exists(x => x.IsUnlocked() && x.IsUnseen());
        }
    }
}
