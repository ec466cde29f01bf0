/*
 * Defines two save updaters, keyed to version 1.1 build 125 and version 1.1 build 150. The 125
 * handler rejects any save older than its version and accepts the rest untouched. The 150 handler
 * accepts every save, but one older than 150 has three sections of its save JSON rewritten.
 * Tutorials are replaced by the live tutorial state with the first eleven steps completed. The
 * story named Wife moves to the Hamlet deck, and Ace of Spades entries are removed from both the
 * deck stories and the situation bucket.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GARROTIX
{
    public class Version_1_1_125_Handler : SOLDANO.IVersionUpdater
    {
        public Version_1_1_125_Handler()
        {
            this.version = new SOLDANO.VersionInfo("1.1", 125);
        }

        public override bool Check(SOLDANO.VersionInfo savedVersion, SimpleJSON.JSONNode saveRoot)
        {
            // Only supports future saves:
            if (savedVersion < version)
                return false;
            
            return true;
        }
    }
    
    public class Version_1_1_150_Handler : SOLDANO.IVersionUpdater
    {
        public Version_1_1_150_Handler()
        {
            this.version = new SOLDANO.VersionInfo("1.1", 150);
        }

        public override bool Check(SOLDANO.VersionInfo savedVersion, SimpleJSON.JSONNode saveRoot)
        {
            if (savedVersion < version)
            {
                saveRoot["tutorials"] = UpdateTutorials(saveRoot["tutorials"]);
                saveRoot["decks"] = UpdateDecks(saveRoot["decks"]);
                saveRoot["situations"] = UpdateSituations(saveRoot["situations"]);
            }

            return true;
        }

        private SimpleJSON.JSONNode UpdateTutorials(SimpleJSON.JSONNode tutsRoot)
        {
            Tutorials tutorials = Game.Get().tutorials;

            // Marks steps 0 through 10 complete on the game's Tutorials object and serializes
            // that, discarding the saved tutorials node entirely.
            for (int i = 0; i < 11; i++)
            {
                Tutorials.Step step = (Tutorials.Step)i;
                tutorials.Complete(step);
            }

            return tutorials.ToJSON();
        }

        private SimpleJSON.JSONNode UpdateDecks(SimpleJSON.JSONNode decksRoot)
        {
            SimpleJSON.JSONArray stories = decksRoot["stories"].AsArray;
            for (int i = 0; i < stories.Count; i++)
            {
                var story = stories[i];
                string name = story["name"];

                if (name == "Wife")
                {
                    story["deck"] = "Hamlet";
                }
                else if (name == "Ace of Spades")
                {
                    stories.Remove(i);
                    // Stepping i back after Remove rechecks the element that shifted into this
                    // slot; e.g. removing index 3 of 5 means the old index 4 is next visited as 3.
                    i--;
                }
            }

            return decksRoot;
        }

        private SimpleJSON.JSONNode UpdateSituations(SimpleJSON.JSONNode situationRoot)
        {
            SimpleJSON.JSONArray bucket = situationRoot["bucket"].AsArray;
            for (int i = 0; i < bucket.Count; i++)
            {
                var situation = bucket[i]["situation"];
                string id = situation["id"];

                if (id == "Wife")
                {
                    situation["deckID"] = "Hamlet";
                }
                else if (id == "Ace of Spades")
                {
                    bucket.Remove(i);
                    i--;
                }
            }

            return situationRoot;
        }
    }
}
