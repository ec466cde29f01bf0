/*
 * Each time the reward list changes, ApplyRewards rebuilds every reward-derived value from the
 * base constants and then notifies listeners with Change.All. Setting difficulty or insight
 * notifies with its own Change. ToJSON saves the difficulty, insight and raw reward strings, and
 * FromJSON reapplies them, so the derived values are never saved.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

namespace GARROTIX
{
    /* The priesthood's difficulty and insight, and the bonuses that endings reward the first time they
     * occur. A reward is lines of "Name(n)" (SinData.Explode): DebtDays, HeartsCost, KillerLimit, or a
     * sin or virtue name (DeadlySins.ParseBalanceString) that moves that extreme's ending limit n further. */
    public class BonusManager
    {
        public enum Difficulty { Easy, Normal, Hard }
        public enum Insight { None, Low, Medium, High }
        public enum Change { All, Difficulty, Insight }

        public delegate void OnBonusesChanged(Change change);
        public OnBonusesChanged onBonusesChanged;

        private static readonly float[] difficultyFactors = { 1f, 1.25f, 1.5f };
        private const int baseDebtDays = 3;
        private const int baseHeartsCelebrationCost = 30;
        private const int baseKillerCategoryLimits = 75;

        public Difficulty difficulty { get; protected set; }
        public Insight insight { get; protected set; }
        public int debtDays { get; protected set; }
        public int heartsCelebrationCost { get; protected set; }
        public int killerCategoryLimits { get; protected set; }

        /// <summary>
        /// Rows follow DeadlySin (0..6) and columns follow CategoryExtreme (Sin 0, Virtue 1); each
        /// cell holds how far rewards have moved that ending limit.
        /// </summary>
        private int[,] limitBonuses = new int[7, 2];
        private List<string> rewards = new List<string>();

        public BonusManager(Game game)
        {
            // There are no rewards yet, so this sets the base values, and no listener can be
            // attached yet to hear this first notification.
            Reset();
        }

        /* A new priest: the difficulty and insight start again; the rewards stay. */
        public void Reset()
        {
            difficulty = Difficulty.Easy;
            insight = Insight.None;
            ApplyRewards();
        }

        public static Difficulty GetDifficultyByString(string str)
        {
            Difficulty difficulty;
            // Enum.TryParse here is case-sensitive and also accepts numeric strings, so "1" gives
            // Normal while "hard" falls back to Easy with a warning.
            if (Enum.TryParse(str, out difficulty))
                return difficulty;
            Debug.LogWarning("[BonusManager] Unknown difficulty: " + str);
            return Difficulty.Easy;
        }

        public void SetDifficulty(Difficulty difficulty)
        {
            this.difficulty = difficulty;
            Notify(Change.Difficulty);
        }

        /* Multiplies every change of a sin category's value. */
        public float GetDifficultyFactor()
        {
            // The enum value indexes difficultyFactors; for example, Hard makes a change of 10
            // count as 15.
            return difficultyFactors[(int)difficulty];
        }

        public void SetInsightLevel(Insight insight)
        {
            this.insight = insight;
            Notify(Change.Insight);
        }

        public void AdvanceInsightLevel()
        {
            // At High nothing changes and no notification is sent.
            if (insight < Insight.High)
                SetInsightLevel(insight + 1);
        }

        /* The value at or beyond which the category ends the priesthood on that extreme. */
        public int GetDeadlySinLimit(DeadlySin sin, CategoryExtreme extreme)
        {
            int bonus = limitBonuses[(int)sin, (int)extreme];
            // Sin limits start at 100 and rise by the bonus, while virtue limits start at 0 and
            // fall: a bonus of 5 gives 105 on the sin side and -5 on the virtue side.
            return extreme == CategoryExtreme.Virtue ? 0 - bonus : 100 + bonus;
        }

        public void AddBonus(string reward)
        {
            if (string.IsNullOrEmpty(reward))
                return;
            // Rewards may repeat, and each copy adds its bonus again.
            rewards.Add(reward);
            ApplyRewards();
        }

        private void ApplyRewards()
        {
            debtDays = baseDebtDays;
            heartsCelebrationCost = baseHeartsCelebrationCost;
            killerCategoryLimits = baseKillerCategoryLimits;
            // A fresh array is used instead of adding on, so applying twice never doubles a bonus.
            limitBonuses = new int[7, 2];

            foreach (string reward in rewards)
            {
                foreach (var bonus in SinData.Explode(reward))
                {
                    DeadlySin sin = DeadlySin.Invalid;
                    CategoryExtreme extreme = CategoryExtreme.Sin;
                    DeadlySins.ParseBalanceString(bonus.Key, ref sin, ref extreme);

                    // The named keys are checked before the parsed sin, so they win whatever the
                    // parse set; the extreme stays Sin unless the parse changes it.
                    if (bonus.Key == "DebtDays")
                        debtDays += bonus.Value;
                    else if (bonus.Key == "HeartsCost")
                        heartsCelebrationCost += bonus.Value;
                    else if (bonus.Key == "KillerLimit")
                        killerCategoryLimits += bonus.Value;
                    else if (sin != DeadlySin.Invalid)
                        limitBonuses[(int)sin, (int)extreme] += bonus.Value;
                    else
                        Debug.LogWarning("[BonusManager] Unhandled bonus: " + bonus.Key);
                }
            }
            Notify(Change.All);
        }

        private void Notify(Change change)
        {
            if (onBonusesChanged != null)
                onBonusesChanged(change);
        }

        public JSONNode ToJSON()
        {
            JSONClass root = new JSONClass();
            root["difficulty"].AsInt = (int)difficulty;
            root["insight"].AsInt = (int)insight;
            JSONArray list = new JSONArray();
            rewards.ForEach(x => list.Add(new JSONData(x)));
            root["rewards"] = list;
            return root;
        }

        public void FromJSON(JSONNode root)
        {
            // Missing keys read as 0, so a save without them loads as Easy and None, and a missing
            // rewards list loads as empty.
            difficulty = (Difficulty)root["difficulty"].AsInt;
            insight = (Insight)root["insight"].AsInt;
            rewards = new List<string>();
            JSONArray list = root["rewards"].AsArray;
            for (int i = 0; i < list.Count; i++)
                rewards.Add(list[i]);
            ApplyRewards();
        }
    }
}
