/*
 * A single sin card backed by SinData. It checks whether a person can receive it, shifts category
 * values and schedules interrupts when forgiven or punished, and computes forgive income. A card
 * created with only the game gets its data later from FromJSON, which looks it up by id and deck
 * in the sin manager's list. Saving writes only the type, id and deck.
 */
using System;
using System.Collections.Generic;
using SOLDANO.Cards;
using SimpleJSON;
using UnityEngine;

namespace GARROTIX
{
    public class Sin : IGameCard, ISin
    {
        protected Game game;
        private DeadlySins sinManager;

        private string preprocessedDescription;

        #region PROPERTIES

        public SinData data { get; protected set; }

        public string description
        {
            get
            {
                // The preprocessed text, once set, replaces the raw data text.
                if (preprocessedDescription == null)
                    return data.text;

                return preprocessedDescription;
            }

            private set { }
        }

        public List<SinData.Modifier> modifiers
        {
            get { return data.modifiers; }
            private set { }
        }
	
        #endregion

        public Sin(Game game)
        {
            this.game = game;
            this.sinManager = game.sins;
        }
        public Sin(Game game, SinData data)
        {
            this.game = game;
            this.data = data;
        }

        /// <summary>
        /// The clone shares the same SinData object and starts with no preprocessed description.
        /// </summary>
        public Sin Clone()
        {
            return new Sin(game, data);
        }

        #region IGAMECARD

        /// <summary>
        /// Ids are prefixed with "sin:", so id 12 gives "sin:12". Returns null when no data is
        /// loaded.
        /// </summary>
        public string GetID()
        {
            if (data != null)
                return "sin:" + data.id;
            else
                return null;
        }
		
        public string GetDeck()
        {
            if (data != null)
                return data.deck;
            else
                return null;
        }

        public DeadlySin GetDeadlySin()
        {
            return data.deadlySin;
        }

        #endregion

        #region ISIN

        /// <summary>
        /// A Neutral requirement accepts any gender; otherwise the genders must match exactly
        /// before the data constraints are checked.
        /// </summary>
        public bool IsCompatible(IPerson person)
        {
            bool genderMatches = person.GetGender() == data.genderRequirement
                || data.genderRequirement == IPerson.Gender.Neutral;
            if (!genderMatches) return false;

            bool otherReqsMatch = data.CheckConstraints(person);
            if (!otherReqsMatch) return false;

            return true;
        }

        public void OnWillUse(IPerson person)
        {
            game.sins.OnSinDrawn(this);
        }

        /// <summary>
        /// Modifiers that are zero on both forgive and punish are skipped, so listing a category
        /// with no effect does not count as altering it.
        /// </summary>
        public bool AltersCategory(DeadlySinCategory category)
        {
            for (int i = 0; i < modifiers.Count; i++)
            {
                if (modifiers[i].onForgive == 0 && modifiers[i].onPunish == 0)
                    continue;

                if (modifiers[i].category == category)
                    return true;
            }

            return false;
        }
	
        #endregion


        /// <summary>
        /// Each nonzero forgive modifier shifts its category; ApplyModifier with a null string
        /// returns the value unchanged. The forgive interrupts are then queued for the end of the
        /// situation.
        /// </summary>
        public void Forgive()
        {
            for (int i = 0; i < data.modifiers.Count; i++)
            {
                int mod = data.modifiers[i].onForgive;
                if (mod != 0)
                    data.modifiers[i].category.Delta(ApplyModifier(mod, null));
            }

            for (int i = 0; i < data.forgiveInterrupts.Count; i++)
            {
                game.loop.interrupts.Schedule(data.forgiveInterrupts[i], LoopInterrupts.Point.SituationEnd);
            }
        }
        
        public void Punish()
        {
            for (int i = 0; i < data.modifiers.Count; i++)
            {
                int mod = data.modifiers[i].onPunish;
                if (mod != 0)
                    data.modifiers[i].category.Delta(ApplyModifier(mod, null));
            }

            for (int i = 0; i < data.punishInterrupts.Count; i++)
            {
                game.loop.interrupts.Schedule(data.punishInterrupts[i], LoopInterrupts.Point.SituationEnd);
            }
        }

        /// <summary>
        /// Only modifiers with a nonzero forgive value count, and negative values are looked up as
        /// 0. Each adds the wealth range modifier for the given wealth and increments
        /// componentsAdded for the caller.
        /// </summary>
        public float GetForgiveIncome(WealthRanges wealthRanges, IPerson.Wealth wealth, ref int componentsAdded)
        {
            float income = 0f;

            for (int i = 0; i < modifiers.Count; i++)
            {
                SinData.Modifier mod = modifiers[i];
                if (mod.onForgive == 0)
                    continue;
				
                if (mod.onForgive < 0)
                    mod.onForgive = 0;

                income += wealthRanges.GetModifier(mod.onForgive, wealth);
                componentsAdded++;
            }

            return income;
        }

        /// <summary>
        /// Example: 5 with "x2" gives 10, with "/2" gives 2 (integer division), and with "-3" gives
        /// 2. An unparsable string leaves 5 unchanged.
        /// </summary>
        public static int ApplyModifier(int value, string modStr)
        {
            if (string.IsNullOrEmpty(modStr))
                return value;
            else if (modStr == "x2")
                value *= 2;
            else if (modStr == "/2")
                value /= 2;
            else
            {
                int intValue = 0;
                if (int.TryParse(modStr, out intValue))
                    value += intValue;
            }

            return value;
        }

        #region TEXT PROCESS
		
        public void SetPreprocessedDescription(string desc)
        {
            this.preprocessedDescription = desc;
        }
		
        #endregion
		
        #region SAVE/LOAD

        public virtual JSONNode ToJSON()
        {
            JSONClass root = new JSONClass();
            root["type"] = "sin";
            root["id"].AsInt = data.id;
            root["deck"] = data.deck;

            return root;
        }

        /// <summary>
        /// Both id and deck must match; an unknown pair throws.
        /// </summary>
        public virtual void FromJSON(JSONNode root)
        {
            int id = root["id"].AsInt;
            string deck = root["deck"];

            SinData n = sinManager.allSins.Find(x => x.id == id && x.deck == deck);
            if (n != null)
                data = n;
            else
                throw new System.Exception("Cannot find sin with id " + id + ".");
        }
		
        #endregion
    }
}
