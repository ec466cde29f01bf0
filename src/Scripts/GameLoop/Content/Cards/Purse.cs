using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

namespace GARROTIX
{
    /// <summary>
    /// Resources persisted between days. Holds the amount of gold and transaction log,
    /// time-dependent or other transactions.
    /// </summary>
    [CreateAssetMenu(menuName = "GARROTIX/Purse", fileName = "New Purse")]
    public class Purse : ScriptableObject
    {
        /// <summary>
        /// Current amount of player gold (in coins)
        /// </summary>
        public int goldCoins {
            get { return coins; }
            protected set { coins = value; }
        }

        /// <summary>
        /// Current amount of player chloroform.
        /// </summary>
        public int chloroform { get; protected set; }

        /// <summary>
        /// Track the amount of consecutive days we're over the debt bar
        /// </summary>
        public int consecutiveDebtDays;

        /// <summary>
        /// The loaded game instance
        /// </summary>
        public Game game { get; protected set; }

        /// <summary>
        /// Current GameTime instance
        /// </summary>
        public GameTime time;

        private int coins;
        /// <summary>
        /// One inner list per day, indexed by day - 1. Each list opens with an isStart entry that
        /// holds the balance at that point.
        /// </summary>
        private List<List<Transaction>> theMoneyLog;

        /// <summary>
        /// Value types. Every tick has to write the copy back into the list.
        /// </summary>
        private List<RecurrentTransaction> subscriptions;

        /// <summary>
        /// Called when a new game starts
        /// </summary>
        public void Initialize(Game game)
        {
            this.game = game;

            goldCoins = 5;
            chloroform = 0;
            // Subscribed on every call, so calling Initialize twice adds the handler twice.
            time.onGameEvent += OnGameEvent;

            // theMoneyLog is only created by Reset or FromJSON, so one of them must run before
            // AddTransaction.
            subscriptions = new List<RecurrentTransaction>();
        }

        /// <summary>
        /// Ads a transaction
        /// </summary>
        /// <param name="comment">Comment for this transaction</param>
        /// <param name="value">The value associated to it</param>
        /// <param name="hideTransaction">If true, no coin animation is shown</param>
        public void AddTransaction(string comment, int value, string category = null, bool hideTransaction = false)
        {
            goldCoins += value;
            Transaction txn = new Transaction()
            {
                description = comment,
                delta = value,
                category = category
            };
            // The log needs at least time.day lists; day 1 writes to index 0.
            theMoneyLog[time.day - 1].Add(txn);

            // A value of 0 takes the else branch and calls PlayTransaction(true).
            if (value > 0)
                game.sounds.PlayTransaction(false);
            else
                game.sounds.PlayTransaction(true);

            // Zero never animates; hidden transactions still change coins and the log.
            if (value != 0 && !hideTransaction)
                AnimatedCoin.ShowTransaction(Mathf.Abs(value), value < 0);
        }

        /// <summary>
        /// Ads a subscribed transaction (like a savings plan)
        /// </summary>
        public void AddSubscription(RecurrentTransaction subscription)
        {
            // Only 0 is rejected here.
            if (subscription.period == 0)
            {
                Debug.LogWarning("[Purse] Invalid subscription period: " + subscription.period);
                return;
            }
            subscriptions.Add(subscription);
        }

        /// <summary>
        /// Deltas the player chloroform
        /// </summary>
        /// <param name="delta">Delta.</param>
        public void DeltaChloroform(int delta)
        {
            chloroform += delta;
        }

        /// <summary>
        /// Game event callback
        /// </summary>
        /// <param name="gameEvent">Game Event</param>
        private void OnGameEvent(GameTime.Event gameEvent)
        {
            if (gameEvent == GameTime.Event.StartWork)
            {
                // Start of day: apply subscriptions
                for (int i = 0; i < subscriptions.Count; i++) { var s = subscriptions[i]; s.TickDay(this); subscriptions[i] = s; }
            }
            else if (gameEvent == GameTime.Event.OnDayEnded)
            {
                // Receives time.day - 1; the new day list is labelled with day + 1, which equals
                // time.day.
                OnDayEnded(time.day - 1);
            }
            else if (gameEvent == GameTime.Event.OnSeasonWillStart)
            {
                // Rebuilds the log with a single opening list and keeps coins and subscriptions.
                // It also skips the debt check, so the debt-day count carries into the new season.
                Reset(false);

                for (int i = 0; i < subscriptions.Count; i++) { var s = subscriptions[i]; s.TickSeason(this); subscriptions[i] = s; }
            }
        }

        /// <summary>
        /// Callback for a completed day
        /// </summary>
        /// <param name="day">Day.</param>
        /// <param name="countDebt">If false, only the new day's log is opened (a new season keeps its debt days).</param>
        private void OnDayEnded(int day, bool countDebt = true)
        {
            // delta on the opening entry is the balance, not a change.
            List<Transaction> newList = new List<Transaction>();
            newList.Add(
                new Transaction()
                {
                    description = "天数 " + (day + 1),
                    delta = goldCoins,
                    isStart = true
                });
            theMoneyLog.Add(newList);
            if (!countDebt)
                return;

            // Game over condition check for debt
            if (goldCoins < 0)
            {
                // Counts consecutive day ends below zero; any day end at zero or above resets the
                // count. Example: with debtDays 3, the game ends at the third straight negative
                // day end.
                this.consecutiveDebtDays++;
            }
            else
            {
                this.consecutiveDebtDays = 0;
            }
            int maxDebtDays = game.bonuses.debtDays;
            if (consecutiveDebtDays >= maxDebtDays)
            {
                game.loop.EndGame("Poverty", null);
            }
        }

        /// <summary>
        /// Gets the transactions in the last day
        /// </summary>
        /// <returns>The transactions, as a .</returns>
        public List<Transaction> GetLastDayLog()
        {
            // Throws if the log is empty.
            return theMoneyLog[theMoneyLog.Count - 1];
        }

        /// <summary>
        /// Reset this instance.
        /// </summary>
        public void Reset(bool resetCoinsToo = true)
        {
            if (resetCoinsToo)
            {
                // chloroform is not reset. consecutiveDebtDays is cleared by the debt check below,
                // since coins are 5 at that point.
                goldCoins = 5;
                subscriptions.Clear();
            }
            theMoneyLog = new List<List<Transaction>>();
            // Opens the list for day 1.
            OnDayEnded(0, resetCoinsToo);
        }

        /// <summary>
        /// Serialize the Purse of the Player
        /// </summary>
        /// <returns>JSON containing Gold</returns>
        public JSONNode ToJSON()
        {
            JSONNode root = new JSONClass();
            root["coins"].AsInt = goldCoins;
            root["chloroform"].AsInt = chloroform;

            // Transform from List to JSON array
            var logArr = new JSONArray();
            for (int i = 0; i < theMoneyLog.Count; i++)
            {
                var arr = new JSONArray();
                for (int j = 0; j < theMoneyLog[i].Count; j++)
                {
                    arr.Add(theMoneyLog[i][j].ToJSON());
                }
                logArr.Add(arr);
            }

            root["moneyLog"] = logArr;

            var subArr = new JSONArray();
            for (int i = 0; i < subscriptions.Count; i++)
            {
                // Each subscription is stored as a JsonUtility string inside the SimpleJSON array,
                // accumulator included.
                subArr.Add(JsonUtility.ToJson(subscriptions[i]));
            }
            root["subscriptions"] = subArr;

            root["consecutiveDebtDays"].AsInt = consecutiveDebtDays;

            return root;
        }

        /// <summary>
        /// Gets the value from JSON Root
        /// </summary>
        /// <param name="root">Root.</param>
        public void FromJSON(JSONNode root)
        {
            goldCoins = root["coins"].AsInt;
            chloroform = root["chloroform"].AsInt;
            // Replaces the log and the subscriptions but not game, time or the event handler, so
            // Initialize must still have run.
            theMoneyLog = new List<List<Transaction>>();

            var logArr = root["moneyLog"].AsArray;
            for (int i = 0; i < logArr.Count; i++)
            {
                var newList = new List<Transaction>();
                var arr = logArr[i].AsArray;
                for (int j = 0; j < arr.Count; j++)
                {
                    var newTxn = new Transaction();
                    newTxn.FromJSON(arr[j]);
                    newList.Add(newTxn);
                }
                theMoneyLog.Add(newList);
            }

            subscriptions = new List<RecurrentTransaction>();
            var subArr = root["subscriptions"].AsArray;
            for (int i = 0; i < subArr.Count; i++)
            {
                subscriptions.Add(JsonUtility.FromJson<RecurrentTransaction>(subArr[i]));
            }

            consecutiveDebtDays = root["consecutiveDebtDays"].AsInt;
        }

    }


}
