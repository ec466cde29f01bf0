using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using SimpleJSON;

namespace GARROTIX
{
    /// <summary>
    /// The <see cref="Promises"/> class keeps a reference to the Scriptable events our game must keep track of.
    /// </summary>
    public class Promises
    {
        /// <summary>
        /// Promises leave this list when kept, when removed by situation, or when handed out as the
        /// end-of-day promise.
        /// </summary>
        private List<IPromise> promises;
        private Game game;

        /// <summary>
        /// Initializes a new <see cref="Promises"/>.
        /// </summary>
        /// <param name="game">Game reference.</param>
        public Promises(Game game) {
            this.game = game;
            promises = new List<IPromise>();
        }

        /// <summary>
        /// Adds a promise we want to keep track of.
        /// </summary>
        /// <param name="promise">Promise.</param>
        public void AddPromise(IPromise promise)
        {
            promises.Add(promise);
        }

        /// <summary>
        /// Checks if any of the current promises has been kept. Returns
        /// the promises deemed kept for further event calculation.
        /// </summary>
        public List<IPromise> Check()
        {
            List<IPromise> kept = new List<IPromise>();

            if (promises.Count > 0)
            {
                for (int i = 0; i < promises.Count; i++)
                {
                    // End of day promises are not checked every time!
                    if (promises[i].type == IPromise.Type.DayEnd)
                        continue;

                    if (promises[i].Check(game))
                    {
                        kept.Add(promises[i]);
                        // Kept promises leave the list. Stepping i back keeps the element that
                        // shifted into slot i from being skipped.
                        promises.RemoveAt(i);
                        i--; // since we removed the ith iteration, don't skip anything
                    }
                }
            }

            return kept;
        }

        /// <summary>
        /// Removes a promise in case the player has seen the person's Confession. In that case,
        /// we cannot add a new IPromise with the same person.
        /// </summary>
        /// <returns><c>true</c>, if a promise was removed, <c>false</c> otherwise.</returns>
        /// <param name="id">SituationID with the ID of the promise to be removed.</param>
        public bool RemovePromise(SituationID id)
        {
            // Removes every promise matching both id and type. Returns true if at least one was
            // removed.
            var start = promises.Count();
            for (int i = 0; i < promises.Count(); i++)
            {
                if (promises[i].situation.id == id.id && promises[i].situation.type == id.type)
                { 
                    promises.RemoveAt(i);
                    i--;
                }
            }
            return !(start == promises.Count);
        }

        /// <summary>
        /// Checks whether a End Of Day promise is active for any of the current queued promises.
        /// </summary>
        /// <returns><c>true</c>, if end of day promise was, <c>false</c> otherwise.</returns>
        public bool HasEndOfDayPromise()
        {
            if (promises.Count == 0)
                return false;

            for (int i = 0; i < promises.Count; i++)
            {
                var promise = promises[i];
                if (promise.type == IPromise.Type.DayEnd)
                {
                    // Relies on the type tag matching the class; a mismatch yields null from the
                    // as-cast.
                    var endOfDay = promise as DayEndPromise;
                    // Only checks; GetEndOfDayPromise is the call that removes one.
                    if (endOfDay.Check(game))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Gets the end of day promise, if any.
        /// </summary>
        public IPromise GetEndOfDayPromise()
        {
            if (promises.Count == 0)
                return null;
            
            for (int i = 0; i < promises.Count; i++)
            {
                var promise = promises[i];
                if (promise.type == IPromise.Type.DayEnd)
                {
                    var endOfDay = promise as DayEndPromise;
                    if (endOfDay.Check(game))
                    {
                        // Only the first kept DayEnd promise is removed and returned; the others
                        // stay for later calls.
                        promises.RemoveAt(i);
                        return endOfDay;
                    }
                }
            }

            return null;
        }


        /// <summary>
        /// Called after the Game has moved to the next work day. Decreases the
        /// remaining days of the day-based IPromises.
        /// </summary>
        public void OnAdvanceDay()
        {
            for (int i = 0; i < promises.Count; i++)
            {
                var promise = promises[i];
                if (promise.type == IPromise.Type.Day)
                {
                    var casted = promise as DayPromise;
                    // Decremented once per call, with no lower bound shown here.
                    casted.daysRemaining--;
                }
                else if (promise.type == IPromise.Type.DayEnd)
                {
                    var casted = promise as DayEndPromise;
                    casted.daysRemaining--;
                }

                promises[i] = promise;
            }
        }

        /// <summary>
        /// Only Season promises count down here; Day and DayEnd promises count down in
        /// OnAdvanceDay.
        /// </summary>
        public void OnAdvanceSeason()
        {
            for (int i = 0; i < promises.Count; i++)
            {
                var promise = promises[i];
                if (promise.type == IPromise.Type.Season)
                {
                    var casted = promise as SeasonPromise;
                    casted.seasonsRemaining--;
                }
                promises[i] = promise;
            }
        }

        /// <summary>
        /// Receives the JSON root for the promised
        /// </summary>
        /// <returns>The token.</returns>
        public JSONNode ToJSON()
        {
            JSONClass root = new JSONClass();
            var list = new JSONArray();
            for (int i = 0; i < promises.Count; i++)
            {
                list.Add(promises[i].ToJSON());
            }
            root["list"] = list;

            return root;
        }

        /// <summary>
        /// Gets the data for the Promises
        /// </summary>
        /// <param name="root">Root.</param>
        public void FromJSON(JSONNode root)
        {
            // Appends to the current list without clearing it. An entry that fails to parse is
            // logged and skipped.
            var list = root["list"].AsArray;
            for (int i = 0; i < list.Count; i++)
            {
                try
                {
                    // A None or unknown type makes Spawn return null, so FromJSON throws and the
                    // entry lands in the catch below.
                    var promise = IPromise.ParseJSON(list[i]);
                    promises.Add(promise);
                }
                catch (System.Exception e)
                {
                    Debug.LogWarning("[PromisedCards] Could not load promise." + e.Message);
                    continue;
                }
            }
        }
    }


    /// <summary>
    /// Scriptable promise.
    /// </summary>
    [System.Serializable]
    public abstract class IPromise : ScriptableObject
    {
        /// <summary>
        /// Set by the constructor and overwritten by FromJSON.
        /// </summary>
        [HideInInspector]
        public Type type;

        /// <summary>
        /// Types of IPromises. If you add more, ensure the Spawn method is updated
        /// to allow the creation of new instances.
        /// </summary>
        public enum Type
        {
            /// <summary>
            /// Saved as integers, so reordering or inserting values changes the meaning of saved
            /// games.
            /// </summary>
            None = 0,
            Day,
            DayEnd,
            Season,
            Gold,
            NoPotion,
            DeadlySinValue 
        }

        [HideInInspector]
        public SituationID situation; // Unique identifier for an action or scene (id + type)

        /// <summary>
        /// -1 is the default when nothing was promised.
        /// </summary>
        [HideInInspector]
        public int promisedWeight = -1;

        /// <summary>
        /// Abstract methods to be provided by implementations
        /// </summary>
        #region Abstract
        
        /// <summary>
        /// Checks whether the IPromise has been kept.
        /// </summary>
        public abstract bool Check(Game game);

        /// <summary>
        /// Clone a ScriptableObject.
        /// </summary>
        public abstract IPromise Clone();
        #endregion

        protected IPromise(Type type)
        {
            this.type = type;
        }

        /// <summary>
        /// Converts IPromise to JSON format.
        /// </summary>
        public virtual JSONNode ToJSON()
        {
            JSONClass root = new JSONClass();
            root["type"] = new JSONData((int)type);
            root["situation"] = situation.ToJSON();
            root["promisedWeight"] = new JSONData(promisedWeight);

            return root;
        }

        /// <summary>
        /// Sets data for an existing IPromise.
        /// </summary>
        public virtual void FromJSON(JSONNode root)
        {
            type = (Type)root["type"].AsInt;
            situation = SituationID.FromJSON(root["situation"]);
            promisedWeight = root["promisedWeight"].AsInt;
        }

        /// <summary>
        /// Parses JSON data into a new IPromise.
        /// </summary>
        public static IPromise ParseJSON(JSONNode root)
        {
            Type type = (Type)root["type"].AsInt;

            // Spawn picks the concrete class from the type; FromJSON then fills its fields.
            IPromise promise = Spawn(type);
            promise.FromJSON(root);

            return promise;
        }

        /// <summary>
        /// Spawn a new IPromise of the given type.
        /// </summary>
        /// <returns>A new IPromise.</returns>
        /// <param name="type">Type.</param>
        public static IPromise Spawn(Type type)
        {
            // None and unmatched values return null.
            IPromise ret = null;
            switch (type)
            {
                case Type.Day:
                    // ScriptableObjects are created through CreateInstance rather than new.
                    ret = ScriptableObject.CreateInstance<DayPromise>();
                    ret.name = "DayPromise";
                    break;
                case Type.DayEnd:
                    ret = ScriptableObject.CreateInstance<DayEndPromise>();
                    ret.name = "DayEndPromise";
                    break;
                case Type.Season:
                    ret = ScriptableObject.CreateInstance<SeasonPromise>();
                    ret.name = "SeasonPromise";
                    break;
                case Type.Gold:
                    ret = ScriptableObject.CreateInstance<GoldPromise>();
                    ret.name = "GoldPromise";
                    break;
                case Type.NoPotion:
                    ret = ScriptableObject.CreateInstance<NoPotionPromise>();
                    ret.name = "NoPotionPromise";
                    break;
                case Type.DeadlySinValue:
                    ret = ScriptableObject.CreateInstance<DeadlySinValuePromise>();
                    ret.name = "DeadlySinValuePromise";
                    break;
            }
            return ret;
        }
    }
}
