using System.Collections.Generic;
using UnityEngine;
using SOLDANO;
using SOLDANO.Cards;
using System;

namespace GARROTIX
{
    /// <summary>
    /// Deals situations from a weighted bucket of SituationIDs. It also uses a pre-draw buffer and
    /// promises that push given situations back into the bucket.
    /// </summary>
    public class SituationDealer
    {
        public WeightedRandomizer<SituationID> bucket { get; protected set; }
        public SituationPreDraw situationBuffer { get; protected set; }
        public Promises promises { get; protected set; }

        /// <summary>
        /// Large enough to dwarf ordinary weights such as the generics weight of 100.
        /// </summary>
        public static int instantSituationWeight = 9999999;

        private Game game = null;
        private const bool debug = false;
        private ISituation cached = null; // Next situation to return. Does not modify the internal state of the dealer.

        #region Constants

        const int genericUnitWeight = 5;                // Each generic item is worth N times more than regular items.

        // special
        const int genericsWeight = 100;

        // effects
        const int storyWeightAdjustmentStep = 2;        // The amount to increase a story everytime it was ignored.

        #endregion

        public SituationDealer()
        {

        }

        /// <summary>
        /// Must run before Create, since Reset uses the buffer and game.
        /// </summary>
        public void Initialize(Game game)
        {
            this.game = game;

            situationBuffer = new SituationPreDraw(this);
            promises = new Promises(game);
        }

        public void Create()
        {
            Reset();
        }

        /// <summary>
        /// Order: the cache (used once), then promises, then the buffer, then a direct draw.
        /// </summary>
        public ISituation GetNext()
        {
            ISituation situation;

            // If the situation handler has asked here, and we have a cache, use it (only once)
            if (cached != null) {
                situation = cached;
                cached = null;

                if (situation.type == ISituation.Type.Story) {
                    StorySituation s = situation as StorySituation;

                    // A cached story that was already prewarmed is initialised again with its own
                    // story before warming.
                    if (s.prewarmed) s.Initialize(game, s.story);
                    s.PreWarm();
                }

                return situation;
            }

            ISituation newSituation = null;

            int promisesChecked = this.CheckPromises();                 // This will load (and warm up) the promises and add them to the bucket, they'll be drawn below as a regular situation.

            if (promisesChecked > 0)
                newSituation = Draw();                                  // if there are loaded promises, pull it from the bucket directly. We can't use the situationBuffer, since it's not updated with the new promises loaded.
            else {
                newSituation = situationBuffer.GetNext();        // The given situation used by the game.

                if (newSituation == null)
                    newSituation = Draw();

                if (newSituation.type == ISituation.Type.Story) {
                    StorySituation s = newSituation as StorySituation;
                    s.PreWarm();
                }
            }

            ///////////////////////////////
            // The following is a hotfix for a story situation that was not instantiated (story doesn't play).
            // Essentially, we want to use the situation buffer instead of drawing directly, but we must always pre-warm the story.
            ///////////////////////////////
            if (newSituation.type == ISituation.Type.Story) {
                StorySituation s = newSituation as StorySituation;
                s.PreWarm();
            }

            return newSituation;
        }

        /// <summary> Returns a situation to play, while altering the internal state of the dealer.</summary>
        public ISituation Draw()
        {
            SituationID sRef = null;

            if (!game.tutorials.IsPlayed(Tutorials.Step.FirstNewSeason))
                sRef = this.bucket.TakeOne(item => ISituation.IsGenericSituation(item.type));           // prevent player from losing a Jack, by drawing a generic situation first
            else
                sRef = this.bucket.TakeOne();

            ISituation newSituation = this.CreateSituation(sRef);

            if (newSituation == null) {
                Debug.LogWarning("[SituationDealer] Should not draw impossible to play situation in the first place.");
                // CreateSituation has already removed a non-generic ref, so the retry cannot pick
                // the same one.
                return this.Draw();
            }

            // Story weights stay fixed until the FirstNewSeason tutorial has been played.
            if (game.tutorials.IsPlayed(Tutorials.Step.FirstNewSeason))
                this.UpdateStoryWeights(newSituation);

            return newSituation;
        }

        /// <summary> Returns the required situation type identified by the given parameters, also removing the situation from the bucket if it's not generic.  </summary>
        public ISituation CreateSituation(SituationID sRef)
        {
            ISituation situation = null;

            // first, remove this situation from the bucket if it's not generic.
            if (!ISituation.IsGenericSituation(sRef.type)) {
                // Matches on type, deck and id, ignoring weight and payload. Generic entries stay,
                // so they can be drawn again and again.
                SituationID itemToTake = this.bucket.Get(item => item.type == sRef.type && item.deckID == sRef.deckID && item.id == sRef.id);

                if (itemToTake != null)
                    this.bucket.Remove(itemToTake);
            }

            // create
            GameDecks decks = this.game.decks;

            switch (sRef.type) {
                case ISituation.Type.Random:
                    situation = new RandomSituation(false);
                    break;
                case ISituation.Type.Scripted:
                    situation = new ScriptedSituation();
                    break;
                case ISituation.Type.Story:
                    situation = new StorySituation();
                    break;
                case ISituation.Type.Challenge:
                    ChallengeSituation sit = new ChallengeSituation();
                    // A challenge needs game and ref before canBePlayed is valid. An unplayable
                    // challenge leaves situation null.
                    sit.Initialize(game, sRef);

                    if(sit.canBePlayed)
                        situation = sit;
                    break;

                case ISituation.Type.Character:
                    situation = new CharacterSituation();
                    break;

                case ISituation.Type.Deed:

                    // Deed here is special. Instead of drawing from the confession deck of the type Deed, we give it chance to also draw a scripted situation (not a random situation, since this is a non-storytelling situation):
                    IGameCard card = decks.confessions.Draw(null);

                    // Quick op for the cast:
                    if (card is StoryPerson) {
                        StoryPerson cs = card as StoryPerson;

                        // Compose situation type, and format the situation ID:
                        situation = new CharacterSituation();
                        // The ref is rewritten so FromSituationID below gets a Character or Random
                        // ref instead of Deed. An unknown card leaves situation null, and null is
                        // returned.
                        sRef = new SituationID {
                            type = ISituation.Type.Character,
                            id = cs.name,
                            deckID = null,
                            payload = null
                        };
                    }
                    else if(card is RandomPerson) {
                        RandomPerson cs = card as RandomPerson;

                        // Compose situation type, once again:
                        situation = new RandomSituation(false);
                        sRef = new SituationID {
                            type = ISituation.Type.Random,
                            id = cs.data.GetRefID(),
                            deckID = null,
                            payload = null
                        };
                    }
                    else {
                        Debug.LogWarning("[SituationDealer] Unknown card drawn from confessions: " + card);
                    }


                    break;

                default:
                    break;
            }

            if (situation == null)
                return null;

            // Initialize must come before FromSituationID. A throw there returns null, which
            // callers treat as unplayable.
            situation.Initialize(game);

            try {
                situation.FromSituationID(sRef);
            }
            catch (Exception e) {
                Debug.LogWarning("[SituationDealer] Cannot create situation: " + e.Message);
                situation = null;
            }

            return situation;
        }

        public void Reset()
        {
            // Order matters. ResetTutorial may set the cache, looks up entries in the fresh
            // bucket, and adds promises to the new Promises.
            this.cached = null;
            // false: the rebuilt bucket starts from base weights.
            this.RecreateBucket(false);
            this.situationBuffer.Reset();
            this.promises = new Promises(game);           // reset promises as well
            this.ResetTutorial();
        }

        public void OnGameEvent(GameTime.Event gameEvent)
        {
            if (gameEvent == GameTime.Event.OnDayEnded)
                this.promises.OnAdvanceDay();
            else if (gameEvent == GameTime.Event.OnSeasonWillEnd)
                this.promises.OnAdvanceDay();               // weird, but seasons and days are probably applied at the same time.
            else if (gameEvent == GameTime.Event.OnSeasonWillStart)
                this.promises.OnAdvanceSeason();
        }

        public SimpleJSON.JSONNode ToJSON()
        {
            SimpleJSON.JSONClass root = new SimpleJSON.JSONClass();

            // save the bucket:
            SimpleJSON.JSONArray bucket = new SimpleJSON.JSONArray();

            Dictionary<SituationID, int> data = this.bucket.Data();

            foreach (var selection in data) {
                SimpleJSON.JSONClass newItem = new SimpleJSON.JSONClass();
                newItem["situation"] = selection.Key.ToJSON();
                // The current weight is stored apart from baseWeight, which travels inside the
                // situation.
                newItem["weight"].AsInt = selection.Value;

                bucket.Add(newItem);
            }

            // save it to file
            root["bucket"] = bucket;
            root["buffer"] = situationBuffer.ToJSON();

            // store the situation which is outside the handler (awaiting to be played) as might be cached
            if (this.game.situationHandler is GameLoop) {
                // the situation in the handler is occupied, get the one inside it
                ISituation situation = this.game.situationHandler.GetActive();

                if (situation != null) {

                    root["activeSituation"] = situation.AsSituationID().ToJSON();

                    // log in case we're overriding a cached position:
                    if (this.cached != null)
                        Debug.LogWarning("[SituationDealer] Wrongfully flow! Needs investiation.");
                }
            }
            else if (this.cached != null)                                                       // game loop haven't kicked in yet, but there's a cached situation.
                root["activeSituation"] = this.cached.AsSituationID().ToJSON();

            // save promises as well
            root["promises"] = this.promises.ToJSON();

            return root;
        }

        public void FromJSON(SimpleJSON.JSONNode root)
        {
            // recreate our bucket:
            Dictionary<SituationID, int> selections = new Dictionary<SituationID, int>();
            SimpleJSON.JSONArray bucket = root["bucket"].AsArray;
            for (int ix = 0; ix < bucket.Count; ix++) {
                SituationID situation = SituationID.FromJSON(bucket[ix]["situation"]);
                int weight = bucket[ix]["weight"].AsInt;

                selections[situation] = weight;
            }

            // The bucket must be rebuilt before the cache below, since CreateSituation removes
            // non-generic refs from it.
            this.bucket = WeightedRandomizer.From(selections);

            // recreate the situatino pre-draw:
            this.situationBuffer.FromJSON(root["buffer"]);

            // recreate the next situation if possible (hopefully Nones don't lead to dead locks):
            if (root["activeSituation"] != null) {
                if (this.cached != null)
                    Debug.LogWarning("[SituationDealer] There shouldn't be an active situation and a cached situation at the same time. Cache will be lost.");

                SituationID sRef = SituationID.FromJSON(root["activeSituation"]);
                // May leave the cache null if the situation cannot be created.
                this.cached = this.CreateSituation(sRef);
            }

            this.promises.FromJSON(root["promises"]);
        }

        /// <summary> Adds the external situation to our bucket of available situations, with the given weight assigned to it. Set weight to 0 to prevent it from being added. </summary>
        public void AddSituation(SituationID sRef, int weight)
        {
            // Weight 0 is skipped. Set replaces the weight of an entry already present.
            if (weight == 0)
                return;

            this.bucket.Set(sRef, weight);
        }

        public void OverrideWeight(SituationID sRef, int weight)
        {
            SituationID found = this.bucket.Get(item => item.type == sRef.type && item.deckID == sRef.deckID && item.id == sRef.id);

            if (found != null) {
                // -1 restores the entry's baseWeight. Refs not in the bucket are ignored.
                if(weight == -1)
                    this.bucket.Set(found, found.baseWeight);
                else
                    this.bucket.Set(found, weight);
            }
        }

        private void UpdateStoryWeights(ISituation situation)
        {
            Dictionary<SituationID, int> data = this.bucket.Data();

            // Drawing a story resets every story to its base weight. Any other draw adds
            // storyWeightAdjustmentStep to stories with incrementWeight.
            if (situation.type == ISituation.Type.Story) {
                // we had a story in the new game loop
                // reset all story weights that are in the bucket
                foreach (var item in data) {
                    if (item.Key.type == ISituation.Type.Story)
                        this.bucket.Set(item.Key, item.Key.baseWeight);
                }
            }
            else {
                // increment weight for all ones that have the flag to do this.
                foreach (var item in data) {
                    if (item.Key.type == ISituation.Type.Story) {
                        // find the script
                        LORNEREX.Story story = this.game.decks.GetStoryById(item.Key.id, item.Key.deckID);

                        if (story == null) {
                            Debug.LogWarning("[SituationDealer] Cannot find story: " + item.Key.id + " when trying to update weights.");
                            continue;
                        }

                        if (story.incrementWeight)
                            this.bucket.Set(item.Key, item.Value + storyWeightAdjustmentStep);
                    }
                }
            }
        }

        /// <summary> Recreates the situation bucket, optionally preserving any weight changes that have been done along the way. </summary>
        public void RecreateBucket(bool keepExistingWeights = true)
        {
            // With no bucket yet there are no weights to keep.
            if (this.bucket == null)
                keepExistingWeights = false;

            // Generics, random situations, for example:
            Dictionary<SituationID, int> selections = new Dictionary<SituationID, int>();

            // When we're going to draw something non-generic (storylines, special cuts, etc), the bucket is now populated with these, each
            // with their own weight value.
            SituationID sg = new SituationID();
            // One Deed entry with weight 100 covers every generic draw.
            sg.type = ISituation.Type.Deed;
            sg.deckID = null;
            sg.id = null;
            sg.baseWeight = genericsWeight;

            selections[sg] = genericsWeight;

            // Populate none-generic (support/thread) stuff.
            var specials = this.game.decks.scriptedPeople;

            for (int ix = 0; ix < specials.Count; ix++) {
                if (specials[ix] == null) {
                    Debug.LogWarning("[SituationDealer] Shouldn't encounter null special here.");
                    continue;
                }

                SituationID sc = new SituationID();
                sc.type = ISituation.Type.Scripted;
                sc.deckID = specials[ix].graph.deck;
                sc.id = specials[ix].graph.name;
                sc.baseWeight = specials[ix].graph.initialWeight;

                selections[sc] = specials[ix].graph.initialWeight;
            }

            var stories = this.game.decks.stories;

            for (int ix = 0; ix < stories.Count; ix++) {
                if (stories[ix] == null) {
                    Debug.LogWarning("[SituationDealer] Shouldn't encounter null story here.");
                    continue;
                }

                // Completed stories and zero-weight stories never enter the bucket.
                if (stories[ix].data.completed)
                    continue;

                if (stories[ix].weight == 0)
                    continue;

                SituationID ss = new SituationID();
                ss.type = ISituation.Type.Story;
                ss.deckID = stories[ix].data.deck;
                ss.id = stories[ix].data.name;
                ss.baseWeight = stories[ix].weight;

                selections[ss] = stories[ix].weight;
            }

            // preserve old weight? there might be a savegame involved.
            if (keepExistingWeights) {
                var existingWeights = new Dictionary<SituationID, int>();
                foreach (var situationToAdd in selections) {
                    // Matches on type and id only. -1 means not found. For example, a story with
                    // base 10 that has grown to 14 keeps 14.
                    int w = this.bucket.GetWeight(other => other.type == situationToAdd.Key.type && other.id == situationToAdd.Key.id);

                    if (w != -1)
                        existingWeights[situationToAdd.Key] = w;
                }

                // apply on top of it.
                foreach (var item in existingWeights) {
                    selections[item.Key] = item.Value;
                }
            }

            // finally convert to bucket.
            this.bucket = WeightedRandomizer.From(selections);
        }

        /// <summary> Removes a random situation, given similar parameters. Only occurs when bucket (ofc). </summary>
        public void RemoveSituation(SituationID sRef)
        {
            this.bucket.Remove(other => {
                if (sRef.type == other.type && sRef.deckID == other.deckID && sRef.id == other.id)
                    return true;

                return false;
            });
        }

        public void DebugPrint()
        {
            Dictionary<SituationID, int> data = this.bucket.Data();

            Debug.LogWarning("--------- Bucket Dump --------");

            foreach (var item in data) {
                SituationID s = item.Key;

                if (s.type == ISituation.Type.Story)
                    Debug.LogWarning("\t" + s.type + " -- ID: " + s.id + " -- Weight: " + item.Value);
                else
                    Debug.LogWarning("\t" + s.type + " -- Weight: " + item.Value);
            }

            Debug.LogWarning("--------- End of Dump --------");
        }

        public BucketSnapshot GetSnapshot()
        {
            Dictionary<SituationID, int> data = this.bucket.Data();

            BucketSnapshot snapshot = new BucketSnapshot(data.Count);

            int ix = 0;
            foreach (var item in data) {
                SituationID sit = item.Key;

                snapshot.types[ix] = sit.type;

                // Challenges show their deck, other generics show "N/A", and the rest show their
                // id.
                if (sit.type == ISituation.Type.Challenge)
                    snapshot.ids[ix] = sit.deckID;
                else
                    snapshot.ids[ix] = ISituation.IsGenericSituation(sit.type) ? "N/A" : sit.id;

                snapshot.weights[ix] = item.Value;

                ++ix;
            }

            return snapshot;
        }

        #region Private Functions

        /// <summary>
        /// Counts only promises whose ref was already in the bucket. Refs added fresh are not
        /// counted, so GetNext may still use the buffer.
        /// </summary>
        private int CheckPromises()
        {
            int totalPromises = 0;

            // first update all promises:
            List<IPromise> keptPromises = this.promises.Check();

            for (int ix = 0; ix < keptPromises.Count; ix++) {
                IPromise promise = keptPromises[ix];

                // remove the block from the situation:
                SituationID sRef = promise.situation;
                // Matches on type and id only, not deck.
                SituationID sitem = this.bucket.Get(item => item.type == sRef.type && item.id == sRef.id);

                if (sitem != null) {
                    if (!this.bucket.Remove(sitem))
                        Debug.LogWarning("[SituationDealer] Cannot find item which needs replacing, inside the bucket.");

                    // replace with given promise:
                    int weight = promise.promisedWeight != -1 ? promise.promisedWeight : sitem.baseWeight;

                    this.bucket.Set(sRef, weight);
                    ++totalPromises;
                }
                else {
                    // The scenario when no item is found INSIDE the bucket means it is currently inside the buffer or active (sometimes). Even worse,
                    // it crashes the roulette wheel.

                    int weight = promise.promisedWeight != -1 ? promise.promisedWeight : sRef.baseWeight;

                    this.bucket.Set(sRef, weight);          // this leads to a duplicated item inside the bucket. A force draw in the situation dealer will remove it - LF10-080, LF10-090.
                }
            }

            return totalPromises;
        }

        public void PlayEndOfDayPromises()
        {
            IPromise promise = this.promises.GetEndOfDayPromise();

            // Drains every end-of-day promise. Each CreateSituation also removes its non-generic
            // ref from the bucket.
            while (promise != null) {
                // force create the situation
                ISituation situation = this.CreateSituation(promise.situation);

                if (situation == null) {
                    Debug.LogWarning("[SituationDealer] Fix this. Not good...");
                }
                else if (situation.type == ISituation.Type.Story) {
                    var s = situation as StorySituation;

                    s.PreWarm();
                }

                promise = this.promises.GetEndOfDayPromise();
            }
        }

        private void ResetTutorial()
        {
            Tutorials tutorials = this.game.tutorials;

            // hardcoded:
            var stories = this.game.decks.stories;
            // Looked up by name. If it is missing, nothing is cached and no ace promises are made.
            StoryCard ace = stories.Find(x => x.data.name == "Jack of Spades");

            if (ace != null) {
                StorySituation story = new StorySituation();
                story.PreWarm(ace);
                // The first GetNext after a reset returns this story.
                this.cached = story;

                if (tutorials.IsPlayed(Tutorials.Step.FirstAceCard))
                    story.story.data.currentStage = "NewGame";          // player is quitting / batching. It's most likely he/she has completed the opening story before that.
                else 
                    story.story.data.currentStage = "First";

                // but give him the opening story as well, no matter what.
                if (!tutorials.IsPlayed(Tutorials.Step.FirstEndOfDay)) {
                    SituationID situationID = story.AsSituationID();
                    situationID.payload = "FirstDayEnd";

                    DayEndPromise promise = IPromise.Spawn(IPromise.Type.DayEnd) as DayEndPromise;
                    promise.daysRemaining = 0;           // immidiately next
                    promise.situation = situationID;
                    // Due at the very next day end with weight 10.
                    promise.promisedWeight = 10;

                    this.promises.AddPromise(promise);
                }
            }
            else
                Debug.LogWarning("[SituationDealer] Cannot hardcode Ace as the first card. Cannot find it.");

            // wife:
            if (!tutorials.IsPlayed(Tutorials.Step.Wife)) {
                SituationID newId = new SituationID();
                newId.type = ISituation.Type.Story;
                newId.deckID = "Tutorial";
                newId.id = "WifeTutorial";
                newId.payload = "Tutorial";

                DayEndPromise promise = IPromise.Spawn(IPromise.Type.DayEnd) as DayEndPromise;
                promise.daysRemaining = 0;           // immidiately next
                promise.situation = newId;
                promise.promisedWeight = 10;         // all your tutorial story belongs to you.

                this.promises.AddPromise(promise);
            }

            // schedule new year story:
            if(!tutorials.IsPlayed(Tutorials.Step.FirstNewSeason)) {
                StorySituation situation = new StorySituation();
                situation.PreWarm(ace);
                SituationID situationID = situation.AsSituationID();
                situationID.payload = "FirstNewSeason";

                SeasonPromise promise = IPromise.Spawn(IPromise.Type.Season) as SeasonPromise;

                // Your next new season story needs to be this. Only once per lifetime.

                promise.seasonsRemaining = 2;
                promise.situation = situationID;
                promise.promisedWeight = (int)Mathf.Pow(10,6);

                this.promises.AddPromise(promise);
            }

            // schedule the chloroform:
            if (tutorials.IsPlayed(Tutorials.Step.FirstEnterTavern) && !tutorials.IsPlayed(Tutorials.Step.Chloroform)) {
                // An existing entry is removed and added back, so the weight ends up 25 either
                // way. A new entry gets base weight 100.
                SituationID existing = this.bucket.Get(item => item.deckID == "Chloroform" && item.id == "Salesman");

                if (existing != null)
                    this.bucket.Remove(existing);
                else
                    existing = new SituationID {
                        type = ISituation.Type.Story,
                        deckID = "Chloroform",
                        id = "Salesman",
                        payload = "Initial",
                        baseWeight = genericsWeight
                    };

                this.AddSituation(existing, 25);
            }

            // recovery story mode, if there's already a game, but the tutorial did not finish yet:
            if (this.game.tutorials.IsPlayed(Tutorials.Step.Chloroform) && this.game.purse.chloroform > 0)
                MagicPotionResupply.Schedule(this.game);
        }

        #endregion
    }

    [Serializable]
    public class SituationID
    {
        public ISituation.Type type;
        public string deckID;
        public string id;
        public int baseWeight;
        public string payload;          // any extra data this situation wants to carry to hold for itself. Situation Challenge uses that for different tiers inside itself, without affecting anything else inside the game. Another example is the possibility of holding a specific threadID for conversate with ScriptedSituation

        #region JSON

        public SimpleJSON.JSONNode ToJSON() {
            var root = new SimpleJSON.JSONClass();

            // The type is saved as its enum number.
            root["type"].AsInt = (int) this.type;

            if(this.deckID != null)
                root["deckID"] = this.deckID;

            if(this.id != null)
                root["id"] = this.id;

            root["baseWeight"].AsInt = this.baseWeight;

            if (this.payload != null)
                root["payload"] = this.payload;

            return root;
        }

        public static SituationID FromJSON(SimpleJSON.JSONNode root) {
            SituationID sit = new SituationID();

            sit.type = (ISituation.Type) root["type"].AsInt;
            sit.deckID = root["deckID"];
            sit.id = root["id"];
            sit.baseWeight = root["baseWeight"].AsInt;
            sit.payload = root["payload"];

            return sit;
        }

        #endregion
    }

    public abstract class ISituation
    {
        /// <summary>
        /// Saves store this as an int, so reordering or inserting members changes what old saves
        /// load as.
        /// </summary>
        public enum Type
        {
            Random,
            Scripted,
            Story,
            Challenge,
            Character,
            Deed                // subject of confession.
        }

        public enum Result
        {
            Pending,                // default
            Forgiven,
            Punished,
            Story,                  // forgiveness / punishment stuff aside, we're playing a story:
            SpecialEvent            // player needed to punish or forgive by himself (confessor is gone)
        }

        public bool prewarmed
        {
            get; protected set;
        }

        public Type type
        {
            get; protected set;
        }

        public Result result
        {
            get; protected set;
        }

        protected Game game;

        public ISituation(Type type)
        {
            this.type = type;
        }

        public void Initialize(Game game)
        {
            this.game = game;
        }

        public static bool IsGenericSituation(ISituation.Type type)
        {
            // Generic types stay in the bucket when drawn. Scripted and Story entries are removed
            // on draw.
            return type == ISituation.Type.Random || type == ISituation.Type.Challenge || type == ISituation.Type.Character || type == ISituation.Type.Deed;
        }

        public abstract string GetID();
        public abstract void Play();

        public abstract IPerson GetPerson();
        public abstract void OnPlayerDecision(bool right);

        #region Savegame

        public abstract SituationID AsSituationID();
        public abstract void FromSituationID(SituationID sRef);

        #endregion

        #region Audio

        public abstract AudioClip GetMumble();
        #endregion
    }
}
