/*
 * Tracks progress through an ordered chain of quest graphs and maps that progress to one of four
 * macro decks. Initialize binds every graph to the game. Recheck walks the graphs in order,
 * completing and claiming any quest whose requirements are met, so that activeQuestIdx points at
 * the first graph still waiting. The deck getters read that index, and ToJSON and FromJSON save
 * and restore it together with each graph's state. ForceActiveMission rebuilds decks and quests up
 * to a preset stage and then rechecks.
 */
using SimpleJSON;
using UnityEngine;

namespace GARROTIX
{
    [CreateAssetMenu(menuName = "GARROTIX/Missions", fileName = "New Missions")]
    public class Missions : ScriptableObject
    {
        /// <summary>
        /// Index into quests of the first graph whose quest is unfinished. It equals quests.Length
        /// once every graph is done, and is written only by Recheck and FromJSON.
        /// </summary>
        public int activeQuestIdx { get; protected set; }

        /// <summary>
        /// Order matters: Recheck treats index i as stage i, and GetDeckForIndex maps stages 0 to 3
        /// to decks.
        /// </summary>
        public LORNEREX.QuestGraph[] quests;

        private Game game;

        /// <summary>
        /// Must run before ForceActiveMission or the deck getters, since those read the stored
        /// game.
        /// </summary>
        public void Initialize(Game game)
        {
            this.game = game;
            for (int i = 0; i < quests.Length; i++)
            {
                quests[i].Initialize();
                quests[i].Bind(game);
            }
        }

        public QuestNodes.QuestNode GetCurrentQuest()
        {
            for (int i = 0; i < quests.Length; i++)
            {
                QuestNodes.QuestNode questNode = quests[i].GetQuest();
                if (questNode != null)
                {
                    if (questNode.state == QuestNodes.QuestNode.State.Discovered)
                    {
                        return questNode;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// A graph with no current quest, or with a Claimed one, counts as done and the scan moves
        /// on. The first unfinished quest whose requirements are met is moved to Completed and then
        /// Claimed, and the scan restarts from the top. The first quest whose requirements are
        /// unmet becomes active.
        /// </summary>
        public void Recheck(bool cheatMode = false)
        {
            int completedIdx = -1;
            for (int i = 0; i < quests.Length; i++)
            {
                QuestNodes.QuestNode questNode = quests[i].GetQuest();
                if (questNode == null)
                {
                    completedIdx = i;
                    continue;
                }

                if (questNode.state == QuestNodes.QuestNode.State.Claimed)
                {
                    completedIdx = i;
                    continue;
                }

                if (questNode.AreRequirementsMet())
                {
                    // The flag is raised only around the two state changes and cleared right after
                    // them. The recursive call below passes no argument, so cheatMode reaches only
                    // the quest completed in this call.
                    questNode.cheatMode = cheatMode;
                    questNode.SetState(QuestNodes.QuestNode.State.Completed);
                    questNode.SetState(QuestNodes.QuestNode.State.Claimed);
                    questNode.cheatMode = false;

                    Recheck();
                    return;
                }
                else
                {
                    activeQuestIdx = i;
                    break;
                }
            }
            // This is reached only when no break happened, because a break at i leaves
            // completedIdx at most i-1. With four graphs all done, completedIdx is 3 and
            // activeQuestIdx becomes 4. An empty array gives -1 == -1, so the index becomes 0.
            if (completedIdx == quests.Length - 1)
            {
                activeQuestIdx = quests.Length;
            }
        }

        public GameDeckDefinition GetPreviousMacroDeck()
        {
            // Steps one stage back. An active index of 2 gives 1 (Church); 0 or below gives -1,
            // which GetDeckForIndex turns into null.
            int questIdx = activeQuestIdx == -1 || activeQuestIdx <= 0 ? -1 : activeQuestIdx - 1;
            return GetDeckForIndex(questIdx);
        }
        public GameDeckDefinition GetActiveMacroDeck()
        {
            // Refreshes the index first so newly met requirements are counted. An index of 4 or
            // more, meaning all stages are done, also yields null.
            Recheck();
            if (activeQuestIdx == -1)
            {
                return null;
            }
            return GetDeckForIndex(activeQuestIdx);
        }

        /// <summary>
        /// Fixed mapping of stages 0 to 3 onto deck names looked up in game.decks. Any other index
        /// returns null.
        /// </summary>
        private GameDeckDefinition GetDeckForIndex(int questIdx)
        {
            if (questIdx == 0)
            {
                return game.decks.GetDeck("Hamlet");
            }
            else if (questIdx == 1)
            {
                return game.decks.GetDeck("Church");
            }
            else if (questIdx == 2)
            {
                return game.decks.GetDeck("Town");
            }
            else if (questIdx == 3)
            {
                return game.decks.GetDeck("City");
            }
            else
            {
                return null;
            }
        }


        public void Reset()
        {
            // Resets only the graphs; activeQuestIdx keeps its value until the next Recheck or
            // FromJSON.
            if (quests == null) return;
            for (int i = 0; i < quests.Length; i++)
            {
                quests[i].Reset();
            }
        }

        public JSONNode ToJSON()
        {
            JSONNode root = new JSONClass();
            root["activeQuestIdx"].AsInt = activeQuestIdx;
            JSONArray questNodes = new JSONArray();
            for (int i = 0; i < quests.Length; i++)
            {
                questNodes.Add(quests[i].ToJSON());
            }
            root["quests"] = questNodes;

            return root;
        }

        public void FromJSON(JSONNode root)
        {
            activeQuestIdx = root["activeQuestIdx"].AsInt;

            // Saved entries are matched to quests by position, so the saved array must not hold
            // more entries than quests. Graphs past its end keep their current state.
            var questNodes = root["quests"].AsArray;
            for (int i = 0; i < questNodes.Count; i++)
            {
                quests[i].FromJSON(questNodes[i]);
            }
        }

        /// <summary>
        /// Decks are rebuilt and quests reset before the preset for idx is applied; an idx outside
        /// 0 to 3 applies no preset. The final Recheck(true) then claims the quests that the preset
        /// satisfied.
        /// </summary>
        public void ForceActiveMission(int idx)
        {
            game.decks.HardReset();
            game.decks.Create(game, game.settlement.names);
            Reset();

            switch (idx)
            {
                case 0: ForceHamlet(); break;
                case 1: ForceSettlement(); break;
                case 2: ForceTown(); break;
                case 3: ForceCity(); break;
            }

            BootstrapHardcodedGame();
            Recheck(true);
        }

        private void ForceHamlet()
        {
            game.decks.UnlockDeck("Hamlet");
            game.skins.SetSkin("House", false);
            game.bonuses.SetDifficulty(BonusManager.Difficulty.Easy);
        }

        private void ForceSettlement()
        {
            game.decks.UnlockDeck("Hamlet");
            game.decks.UnlockDeck("Tavern");
            game.decks.UnlockDeck("Chloroform");

            game.decks.UnlockDeck("Lumberjack");
            game.decks.UnlockDeck("Carpenter");

            // Every story is marked completed, special events included, unlike ForceTown.
            for (int i = 0; i < game.decks.stories.Count; i++)
            {
                game.decks.stories[i].data.SetCompleted(true);
            }

            game.decks.UnlockDeck("Church");
        }

        private void ForceTown()
        {
            game.decks.UnlockDeck("Hamlet");
            game.decks.UnlockDeck("Tavern");
            game.decks.UnlockDeck("Chloroform");

            game.decks.UnlockDeck("Lumberjack");
            game.decks.UnlockDeck("Carpenter");

            game.decks.UnlockDeck("Church");
            game.decks.UnlockDeck("Clay Pit");
            game.decks.UnlockDeck("Hearts Shrine");
            game.decks.UnlockDeck("Market");
            game.decks.UnlockDeck("Quarry");

            for (int i = 0; i < game.decks.stories.Count; i++)
            {
                // Special-event stories are skipped, so only regular stories are completed at this
                // stage.
                if (game.decks.stories[i].data.isSpecialEvent)
                {
                    continue;
                }
                game.decks.stories[i].data.SetCompleted(true);
            }

            game.decks.UnlockDeck("Town");
        }

        private void ForceCity()
        {
            game.decks.UnlockDeck("Hamlet");
            game.decks.UnlockDeck("Tavern");
            game.decks.UnlockDeck("Chloroform");

            game.decks.UnlockDeck("Lumberjack");
            game.decks.UnlockDeck("Carpenter");

            game.decks.UnlockDeck("Church");
            game.decks.UnlockDeck("Clay Pit");
            game.decks.UnlockDeck("Hearts Shrine");
            game.decks.UnlockDeck("Market");
            game.decks.UnlockDeck("Quarry");
            game.decks.UnlockDeck("Town");

            game.decks.UnlockDeck("Iron Mine");
            game.decks.UnlockDeck("Blacksmith");
            game.decks.UnlockDeck("Army");
            game.decks.UnlockDeck("Bakery");
            game.decks.UnlockDeck("Gambler's Den");
            game.decks.UnlockDeck("School");

            for (int i = 0; i < game.decks.stories.Count; i++)
            {
                game.decks.stories[i].data.SetCompleted(true);
            }

            game.decks.UnlockDeck("City");
        }

        private void BootstrapHardcodedGame()
        {
            // Clears queued situations and rebuilds the draw bucket for the new deck set, then
            // reloads the confessionary and restarts the day.
            game.situations.situationBuffer.Reset();
            game.situations.RecreateBucket(false);

            game.ReloadConfessionary();

            game.time.RestartDay();
        }
    }
}
