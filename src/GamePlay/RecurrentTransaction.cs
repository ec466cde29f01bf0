using UnityEngine;

namespace GARROTIX
{
    /// <summary>
    /// Recurrent financial transaction.
    /// </summary>
    [System.Serializable]
    public struct RecurrentTransaction
    {
        /// <summary>
        /// accumulator counts only ticks of the matching type and pays when it equals period.
        /// Example: Days with period 3 pays on every third day tick. A period below 1 never
        /// matches, because the first tick already makes accumulator 1.
        /// </summary>
        public enum PeriodType
        {
            Days, // For each 'period' days
            Seasons, // For each 'period' seasons 
        }

        public string name; // Name of this transaction
        public int delta; // Value of this transaction
        public PeriodType type; // Type of the period
        public int period; // Period between payments
        /// <summary>
        /// Public, so JsonUtility saves it with the rest. Callers holding the struct in a list must
        /// write the modified copy back.
        /// </summary>
        [HideInInspector]
        public int accumulator; // Internal variable - do not set!

        /// <summary>
        /// Ticks this instance (for the day tick).
        /// </summary>
        public void TickDay(Purse purse)
        {
            if (type == PeriodType.Days)
            {
                accumulator += 1;
                if (accumulator == period)
                {
                    accumulator = 0;
                    // Recurring payments never show the coin animation.
                    purse.AddTransaction(name, delta, null, true);
                }
            }
        }

        /// <summary>
        /// Ticks this instance (for the season tick).
        /// </summary>
        public void TickSeason(Purse purse)
        {
            if (type == PeriodType.Seasons)
            {
                accumulator += 1;
                if (accumulator == period)
                {
                    accumulator = 0;
                    purse.AddTransaction(name, delta, null, true);
                }
            }
        }
    }
}
