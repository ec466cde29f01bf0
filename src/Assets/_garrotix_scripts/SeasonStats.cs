/*
 * Counts what happened during the current season by listening to the game's situation-resolved
 * event. Bind and Unbind add and remove the handler. OnNewSeasonStart resets all five counters,
 * and ToJSON and FromJSON save and restore them.
 */
using UnityEngine;
using SimpleJSON;
namespace GARROTIX
{
    public class SeasonStats
    {
        public int peopleConfessed { get; protected set; }
        public int peopleForgiven { get; protected set; }
        public int peoplePunished { get; protected set; }
        public int storiesPlayed { get; protected set; }
        public int specialEventsPlayed { get; protected set; }

        public SeasonStats()
        {
            peopleConfessed = 0;
            peopleForgiven = 0;
            peoplePunished = 0;
            storiesPlayed = 0;
            specialEventsPlayed = 0;
        }

        public void Bind(Game game)
        {
            game.onSituationDone += OnSituationResolved;
        }

        /// <summary>
        /// Forgiven and Punished both count as a confession, so peopleConfessed equals forgiven
        /// plus punished when all counting goes through here. Pending only logs a warning, and any
        /// other result is ignored.
        /// </summary>
        public void OnSituationResolved(ISituation situation)
        {
            switch (situation.result)
            {
                case ISituation.Result.Pending:
                    Debug.LogWarning("[SeasonStats] Shouldn't receive Pending situations.");
                    break;
                case ISituation.Result.Forgiven:
                    peopleConfessed++;
                    peopleForgiven++;
                    break;
                case ISituation.Result.Punished:
                    peopleConfessed++;
                    peoplePunished++;
                    break;
                case ISituation.Result.Story:
                    storiesPlayed++;
                    break;
                case ISituation.Result.SpecialEvent:
                    specialEventsPlayed++;
                    break;
            }
        }

        public void OnNewSeasonStart()
        {
            peopleConfessed = 0;
            peopleForgiven = 0;
            peoplePunished = 0;
            storiesPlayed = 0;
            specialEventsPlayed = 0;
        }

        public void Unbind(Game game)
        {
            game.onSituationDone -= OnSituationResolved;
        }

        public JSONNode ToJSON()
        {
            JSONNode root = new JSONClass();

            root["peopleConfessed"].AsInt = peopleConfessed;
            root["peopleForgiven"].AsInt = peopleForgiven;
            root["peoplePunished"].AsInt = peoplePunished;
            root["storiesPlayed"].AsInt = storiesPlayed;
            root["specialEventsPlayed"].AsInt = specialEventsPlayed;

            return root;
        }

        public void FromJSON(JSONNode root)
        {
            // A null root leaves the current counts as they are; keys that are missing read as 0
            // through AsInt.
            if (root == null)
                return;

            peopleConfessed = root["peopleConfessed"].AsInt;
            peopleForgiven = root["peopleForgiven"].AsInt;
            peoplePunished = root["peoplePunished"].AsInt;
            storiesPlayed = root["storiesPlayed"].AsInt;
            specialEventsPlayed = root["specialEventsPlayed"].AsInt;
        }
    }
}
