/*
 * Keeps one persistent object that forwards game analytics events to a RequestStream and stores
 * that stream's identity in a file under the persistent data path. GetOrCreate builds the object
 * on first use, keeps it across scene loads, and loads or creates the identity. The event methods
 * build JSON payloads with play time in minutes and a shared progress block. Update passes the
 * current internet reachability to the stream every frame.
 */
using System;
using UnityEngine;
using System.IO;
using SimpleJSON;

namespace GARROTIX.Tracking
{
    public class MixPanelTracker : MonoBehaviour
    {
        private const string saveFile = "theBigT.dat";

        private RequestStream processor;
        private static MixPanelTracker Instance = null;

        #region Initialization

        public static MixPanelTracker GetOrCreate()
        {
            if (Instance == null)
            {
                // AddComponent on a newly created, active object runs Awake at once, so processor
                // exists before Load uses it.
                Instance = new GameObject("MixPanelTracker").AddComponent<MixPanelTracker>();
                DontDestroyOnLoad(Instance.gameObject);
                Instance.Load();
            }
            return Instance;
        }

        private void Awake()
        {
            processor = new RequestStream(this);
        }

        private void Update()
        {
            if (processor != null)
            {
                processor.SetInternetStatus(Application.internetReachability);
            }
        }
        #endregion

        #region Game Events

        public void SendGameOpenEvent()
        {
            processor.SendEvent("GameOpen", new JSONClass());
        }

        public void SendSeasonEnd(Game game)
        {
            var data = new JSONClass();
            data["season"].AsInt = game.time.season;
            // Times are divided by 60 and rounded up, so 61 becomes 2 and 0 stays 0.
            data["seasonTime"].AsInt = Mathf.CeilToInt(game.time.currentSeasonTime / 60f);
            data["playedTime"].AsInt = Mathf.CeilToInt(game.time.totalTimePlayed / 60f);
            data["progress"] = CreateParametersObject(game);
            processor.SendEvent("SeasonEnded", data);
        }

        public void SendParishUpgrade(Game game, string upgrade)
        {
            var data = new JSONClass();
            data["upgrade"] = upgrade;
            data["season"].AsInt = game.time.season;
            data["playedTime"].AsInt = Mathf.CeilToInt(game.time.totalTimePlayed / 60f);
            data["progress"] = CreateParametersObject(game);
            processor.SendEvent("ParishUpgrade", data);
        }

        public void SendDeathEvent(Game game, string deathReason)
        {
            var data = new JSONClass();
            data["death"] = deathReason;
            data["playedTime"].AsInt = Mathf.CeilToInt(game.time.totalTimePlayed / 60f);
            data["progress"] = CreateParametersObject(game);
            processor.SendEvent("Death", data);
        }

        /// <summary>
        /// Shared progress block: number of story confessions, unlocked deck count and gold coins.
        /// </summary>
        private JSONNode CreateParametersObject(Game game)
        {
            var progress = new JSONClass();
            progress["characters"].AsInt = game.decks.confessions.story.Count();
            progress["unlockedDecks"].AsInt = game.decks.GetUnlockDeckCount();
            progress["gold"].AsInt = game.purse.goldCoins;
            return progress;
        }
        #endregion

        #region FS

        public void Load()
        {
            string fPath = Application.persistentDataPath + "/" + saveFile;
            // With no file, a new identity is created and written immediately, so later launches
            // read the same one.
            if (!File.Exists(fPath))
            {
                processor.CreateNewIdentity();
                Save();
            }
            else
            {
                var root = JSONNode.LoadFromFile(fPath);
                processor.FromJSON(root);
            }
        }

        public void Save()
        {
            var fPath = Application.persistentDataPath + "/" + saveFile;
            // The old file is deleted before the new JSON is written to the same path.
            if (File.Exists(fPath))
            {
                File.Delete(fPath);
            }
            JSONNode root = processor.ToJSON();
            root.SaveToFile(fPath);
        }
        #endregion
    }
}
