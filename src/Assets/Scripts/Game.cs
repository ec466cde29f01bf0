using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Game : MonoBehaviour, LORNEREX.IBBContext
{
	[Space(20)]
	/// <summary>
	/// Reference to a GameObject to show in iPhoneX safe screens.
	/// </summary>
	public GameObject iPhoneXCheat;

	/// <summary>
	/// A reference to the game data.
	/// </summary>
	public GameData data;

	/// <summary>
	/// A reference to the CallbackEngine, to run callbacks from bbascript.
	/// </summary>
	/// <value>The callbacks.</value>
	public GARROTIX.CallbackEngine callbacks { get; protected set; }

	/// <summary>
	/// A reference to the people confession menu/deck.
	/// </summary>
	/// <value>The confessionary.</value>
	public Confessionary confessionary { get; protected set; }

	/// <summary>
	/// Reference to the GARROTIX.BonusManager.
	/// </summary>
	/// <value>The bonuses.</value>
	public GARROTIX.BonusManager bonuses { get; protected set; }

	/// <summary>
	/// A reference to the Cards that don't require specific data. Live along the whole game.
	/// </summary>
	/// <value>The decks.</value>
	public GameDecks decks { get; protected set; }

	/// <summary>
	/// A reference to the CustomBBHandler, used to handle bleeding functions.
	/// </summary>
	/// <value>The bb event handler.</value>
	public GARROTIX.CustomBBHandler bbEventHandler { get; protected set; }

	/// <summary>
	/// Reference to the GARROTIX.EndingManager.
	/// </summary>
	/// <value>The endings.</value>
	public GARROTIX.EndingManager endings { get; protected set; }

	/// <summary>
	/// A reference to the GARROTIX.Family for this game.
	/// </summary>
	public GARROTIX.Family family;

	/// <summary>
	/// A reference to the GARROTIX.GameLoop being played.
	/// </summary>
	/// <value>The loop.</value>
	public GARROTIX.GameLoop loop { get; protected set; }

	/// <summary>
	/// Reference to the GARROTIX.Missions.
	/// </summary>
	public GARROTIX.Missions missions;

	/// <summary>
	/// A reference to the GARROTIX.SeasonStats that control the session progress.
	/// </summary>
	/// <value>The season stats.</value>
	public GARROTIX.SeasonStats seasonStats { get; protected set; }

	/// <summary>
	/// A reference to the GARROTIX.Purse.
	/// </summary>
	/// <value>The purse.</value>
	public GARROTIX.Purse purse;

	/// <summary>
	/// A reference to the root RectTransform.
	/// </summary>
	public RectTransform rt;

	/// <summary>
	/// A referece to the settlement for this game.
	/// </summary>
	public Settlement settlement;

	/// <summary>
	/// A reference to the current GARROTIX.ISituationHanlder that issues current Situation.
	/// </summary>
	public GARROTIX.ISituationHandler situationHandler;

	/// <summary>
	/// Reference to the GARROTIX.SkinManager.
	/// </summary>
	/// <value>The skins.</value>
	public GARROTIX.SkinManager skins { get; protected set; }

	/// <summary>
	/// GARROTIX.SituationDealer to get cards that are not requirement sensitive.
	/// </summary>
	/// <value>The situations.</value>
	public GARROTIX.SituationDealer situations { get; protected set; }
	public GARROTIX.SituationWatcher situationWatcher { get; protected set; }

	/// <summary>
	/// Reference to the GARROTIX.DeadlySins.
	/// HOW TO : All the deadly-sins cards on this context are distributed here.
	/// Just a dealer to distribute the deck on the decks.
	/// </summary>
	/// <value>The sins.</value>
	public GARROTIX.DeadlySins sins;
	/// <summary>
	/// Reference to the GARROTIX.Sounds.
	/// </summary>
	public GARROTIX.Sounds sounds;

	/// <summary>
	/// Reference to the strings that control sub text on menus.
	/// </summary>
	/// <value>The strings.</value>
	public GARROTIX.StringManager strings { get; protected set; }

	/// <summary>
	/// Reference to the StoryCharacterManager which holds special characters that are prsent in stories.
	/// </summary>
	public GARROTIX.StoryCharacterManager storyCharManager { get; protected set; }

	/// <summary>
	/// Reference to the MixPanel-based tracker.
	/// </summary>
	/// <value>The tracker.</value>
	public GARROTIX.Tracking.MixPanelTracker tracker { get; protected set; }

	/// <summary>
	/// A reference to the TopPanel.
	/// </summary>
	/// <value>The top panel.</value>
	public TopPanel topPanel { get; protected set; }

	/// <summary>
	/// Reference to the GARROTIX.Tutorials.
	/// </summary>
	/// <value>The tutorials.</value>
	public GARROTIX.Tutorials tutorials { get; protected set; }

	/// <summary>
	/// Reference to the UIResources which holds references to the prefabs to spawn in this game.
	/// </summary>
	/// <value>The UI prefabs.</value>
	public UIResources uiPrefabs { get; protected set; }

	/// <summary>
	/// A reference to the GameTime where this game occurs.
	/// </summary>
	/// <value>The time.</value>
	public GameTime time;

	/// <summary>
	/// References to the LF.Version that handles game versions and compatibility.
	/// </summary>
	public SOLDANO.Version version;

	/// <summary>
	/// Resets the state of the game.
	/// </summary>
	public void Create()
	{
		// Sins are created before the decks, and the decks before the situation dealer.
		sins.Create();

		decks.Create(this, settlement.names);
		situations.Create();
	}

	void Awake()
	{
		Application.targetFrameRate = 60; // ensure target frame rate for all devices

		Factory.SetGame(this);

		GARROTIX.Cheats.Initialize(this);

		/* Just one game canvas is expected per scene */
		this.rt = this.GetComponent<RectTransform>();

		// Load runs as a coroutine over several frames. Members it assigns are null until their
		// step runs, so other startup code must not assume they exist.
		StartCoroutine(this.Load());
	}

	/// <summary>
	/// Loads all the required data for this game.
	/// </summary>
	/// <description>Including graphics, texts, and more.</description>
	public IEnumerator Load()
	{
		yield return this.LoadNoDependency();

		this.purse.Initialize(this);

		this.sounds.SetGame(this);

		// delay to initialize, handle dependencies.
		yield return null;

		// initialize state
		time.onGameEvent += OnGameEvent;

		// Decks and other data
		yield return this.LoadGameData();

		// needs family and settlement Initialization
		this.bonuses = new GARROTIX.BonusManager(this);

		// ensures frame pass
		yield return null;

		yield return this.LoadUI();

		yield return this.OnGameLoaded();
	}

	IEnumerator LoadNoDependency()
	{
		this.bbEventHandler = new GARROTIX.CustomBBHandler(this);
		this.callbacks = new GARROTIX.CallbackEngine(this);
		this.challenges = new GARROTIX.ChallengeManager(this);
		this.decks = new GameDecks();
		this.seasonStats = new GARROTIX.SeasonStats();
		this.seasonStats.Bind(this);
		this.situations = new GARROTIX.SituationDealer();
		this.situationWatcher = new GARROTIX.SituationWatcher();
		this.storyCharManager = new GARROTIX.StoryCharacterManager(this);
		this.time.Initialize();
		this.tutorials = new GARROTIX.Tutorials();

		GARROTIX.VersionHandler.Initialize(this);
		yield return null;

		// A null endings asset leaves the manager with no endings loaded.
		this.endings = new GARROTIX.EndingManager(this.data.endings);
		yield return null;

		this.loop = new GARROTIX.GameLoop();
		this.loop.Initialize(this);
		yield return null;

		this.skins = new GARROTIX.SkinManager();
		this.skins.Initialize(this);
		this.strings = new GARROTIX.StringManager();
		this.strings.Initialize(this);
		yield return null;

		this.tracker = GARROTIX.Tracking.MixPanelTracker.GetOrCreate();
	}

	IEnumerator LoadGameData()
	{
		this.family.Initialize(this);
		this.settlement.Initialize(this);
		yield return null;

		this.sins.Initialize(this);
		yield return null;

		// The situation dealer is initialized only after the decks have finished reading.
		yield return this.decks.Initialize(this);
		this.situations.Initialize(this);
		yield return null;

		yield return this.storyCharManager.Initialize();
		yield return GARROTIX.PortraitCache.Load();
		yield return GARROTIX.SoundCache.Load();
	}

	IEnumerator LoadUI()
	{
		this.uiPrefabs = new UIResources();
		yield return this.uiPrefabs.Load();

		this.topPanel = TopPanel.Spawn(this);
		yield return null;

		this.confessionary = Confessionary.Spawn(this);
		// As the first sibling it is drawn before, and so behind, the other children of the
		// canvas.
		this.confessionary.transform.SetAsFirstSibling();
		yield return null;

		this.canvasParticles = CanvasParticles.Spawn();
		yield return null;

		AnimatedCoin.Initialize(this);
	}

	IEnumerator OnGameLoaded()
	{
		UnityEngine.Events.UnityAction<bool> onLoadDone = delegate(bool loadedSuccessfully)
		{
			// Only a failed load starts a new game. A successful load initializes neither missions
			// nor the unpause here.
			if (!loadedSuccessfully)
			{
				// start a new game
				this.missions.Initialize(this);

				this.StartCoroutine(this.DelayStartFirstRun());
			}
		};
		yield return GARROTIX.SaveManager.Load(this, onLoadDone);

		// The loading screen closes whether or not the save loaded.
		yield return loadingScreen.Close();

		this.tracker.SendGameOpenEvent();
        
		// wait time for animating incoming confessions and ensure non pause.
		yield return new WaitForSeconds(0.66f); // extra confession animation
	}

	IEnumerator DelayStartFirstRun()
	{
		yield return new WaitForSeconds(0.66f); // extra confession animation
		// This 0.66 s wait matches the confession animation before time is unpaused.
		this.time.SetPaused(false);
	}

	/// <summary>
	/// Occurs when game event time event is delivered.
	/// </summary>
	/// <param name="timeEvent">Time event.</param>
	public void OnGameEvent(GameTime.Event timeEvent)
	{
		this.challenges.OnTimeEvent(timeEvent);
		this.situations.OnGameEvent(timeEvent);
		this.loop.OnTimeEvent(timeEvent);

		if (timeEvent == GameTime.Event.OnSeasonWillStart)
		{
			this.seasonStats.OnNewSeasonStart();
		}

		if (timeEvent == GameTime.Event.OnWorkEndMenuShown)
		{
			// The game saves each time the work-end menu is shown.
			GARROTIX.SaveManager.Save(this);
		}
	}

	public delegate void OnSituationDone(GARROTIX.ISituation situation);
	public OnSituationDone onSituationDone;

	void Update()
	{
		this.time.Update();
		SOLDANO.BackStack.Update();
		GARROTIX.Cheats.Update();
	}

	/// <summary>
	/// Determines whether we are at season end.
	/// </summary>
	/// <returns><c>true</c> if this instance is at season end; otherwise, <c>false</c>.</returns>
	public bool IsAtSeasonEnd(bool ignoreBuffer = false)
	{
		// True only when all confessions are completed and, unless ignoreBuffer is set, no
		// situation is left in the buffer.
		if (!this.decks.confessions.IsCompleted())
		{
			return false;
		}

		if (!ignoreBuffer)
		{
			if (this.situations.situationBuffer.queue.Count != 0)
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Resets this game instance.
	/// </summary>
	public void Reset()
	{
		// Tweens and coroutines are stopped first so nothing running touches state while it is
		// rebuilt. This also stops a pending DelayStartFirstRun or an unfinished Load.
		LeanTween.cancelAll();
		this.StopAllCoroutines();

		this.bonuses.Reset();
		this.challenges.Reset();
		// The handler stays null during the reset and the save below. It is pointed at the new
		// loop only at the end.
		this.situationHandler = null;
		this.loop = new GARROTIX.GameLoop();
		this.loop.Initialize(this);
		this.decks.Reset();
		this.sins.Reset();
		this.family.Reset();
		this.purse.Reset(true);
		this.situations.Reset();
		this.time.Reset();
		this.settlement.Reset();
		this.confessionary.Reset();

		// reseting season stats is a tricky endeavour, it listens to events on the situationdealer, which are no longer valid ones.
		if (this.seasonStats != null)
		{
			this.seasonStats.Unbind(this);
			this.seasonStats = new GARROTIX.SeasonStats();
			this.seasonStats.Bind(this);
		}

		GARROTIX.SaveManager.Save(this);

		this.situationHandler = this.loop;
	}

	void OnDestroy()
	{
		// Pairs with the subscription made in Load.
		this.time.onGameEvent -= OnGameEvent;
	}

	/// <summary>
	/// Computes the season completed percent.
	/// </summary>
	public float ComputeSeasonCompletedPercent()
	{
		int totalPeople = 0, confessedPeople = 0;
		return this.ComputeSeasonCompletedPercent(ref totalPeople, ref confessedPeople);
	}

	public float ComputeSeasonCompletedPercent(ref int totalPeople, ref int confessedPeople)
	{
		totalPeople = 0;
		confessedPeople = 0;
		this.decks.confessions.ComputeStats(ref totalPeople, ref confessedPeople);

		int bufferedConfessions = this.situations.situationBuffer.GetRegularConfessionCount();
		// Confessions still waiting in the buffer are not counted as done. For example, total 20,
		// confessed 12 and buffered 2 give 10/20 = 0.5. A total of 0 does not throw in float
		// division; it yields NaN or infinity.
		confessedPeople -= bufferedConfessions;

		return ((float) confessedPeople) / totalPeople;
	}

	/// <summary>
	/// Required for BB.IBBContext.
	/// </summary>
	/// <returns>The runner.</returns>
	public MonoBehaviour GetRunner()
	{
		return this;
	}

	public void AttachConstants(LORNEREX.EvalEngine engine)
	{
		// Any failure is logged and the constants set so far stay. timesPlayed is set only while a
		// story situation is active.
		try
		{
			engine.SetConstant("Coins", this.purse.goldCoins);

			if (this.situationHandler != null)
			{
				GARROTIX.ISituation active = this.situationHandler.GetActive();
				if (active != null && active.type == GARROTIX.ISituation.Type.Story)
				{
                    GARROTIX.StorySituation si = active as GARROTIX.StorySituation;
					engine.SetConstant("timesPlayed", si.story.timesPlayed);
				}
			}
		}
		catch (Exception e)
		{
			UnityEngine.Debug.LogWarning("[Game][IBBContext] Cannot attach constants: \n" + e.Message);
			return;
		}
	}

	public void AttachWildcards(LORNEREX.TextPreprocessor preprocessor)
	{
		// fatherName is left unchanged when there is no current try.
		if (this.time.currentTry != null)
		{
			preprocessor.wildcards["fatherName"] = this.time.currentTry.name;
		}

		preprocessor.wildcards["lastDeathReason"] = this.time.history.GetLastDeathComment();

		QuestNodes.IQuestNode inQuest = this.missions.GetCurrentQuest();
		// A null or non-QuestNode quest falls back to fixed text, because "is" is false for null.
		if (inQuest is QuestNodes.QuestNode)
		{	
			QuestNodes.QuestNode inQuestNode = inQuest as QuestNodes.QuestNode;
			preprocessor.wildcards["currentMission"] = inQuestNode.description;
		}
		else
		{
			preprocessor.wildcards["currentMission"] = "You have no immediate goal... just try to be nice.";
		}
		// Appending string.Empty converts the number to text.
		preprocessor.wildcards["heartsCost"] = this.bonuses.heartsCelebrationCost + string.Empty;
	}

	public bool OnEvent(LORNEREX.IBBEvent bbEvent)
	{
		return this.bbEventHandler.Handle(bbEvent);
	}

	private static bool debugMessages = false;
	/// <summary>
	/// Occurs when the bbascript wants to print a log.
	/// </summary>
	/// <param name="message">Message.</param>
	public void OnLog (string message)
	{
		// Script logs are dropped unless debugMessages is set.
		if (debugMessages)
		{
			UnityEngine.Debug.Log(message);
		}	
	}

	public void ReloadConfessionary()
	{
		// Unity destroys the object at the end of the frame, so the old and new confessionaries
		// coexist briefly. ForceRefresh then applies skins to the new one.
		GameObject.Destroy(this.confessionary.gameObject);
		this.confessionary = Confessionary.Spawn(this);
		this.confessionary.transform.SetAsFirstSibling();

		skins.ForceRefresh();
	}

	public static bool OnIphoneX()
	{
		// A safe area inset at the bottom counts as a notched screen, as does the cheat flag.
		return Screen.safeArea.y > 0 || GARROTIX.Cheats.iPhoneX;
	}

	private static Game instance;

	/// <summary>
	/// Gets the game instance (just one per scene).
	/// </summary>
	/// <returns>The game.</returns>
	public static Game Get()
	{
		try
		{
			if (instance == null)
			{
				// The first Game found on "GameCanvas" is cached. If that object is missing, the
				// failed lookup is caught and null is returned. Unity's == treats a destroyed Game
				// as null, so it is looked up again.
				instance = GameObject.Find("GameCanvas").GetComponent<Game>();
			}
		}
		catch (Exception)
		{
			return null;
		}

		return instance;
	}

	public GARROTIX.ChallengeManager challenges { get; protected set; }

	/// <summary>
	/// Reference to the generic loading screen instance.
	/// </summary>
	public LoadingScreen loadingScreen;

	/// <summary>
	/// Reference to CanvasParticles generator instance.
	/// </summary>
	public CanvasParticles canvasParticles { get; protected set; }
}

/// <summary>
/// Holds deck definitions keyed by name, plus the card sets built from the decks in use for the
/// current run.
/// </summary>
public class GameDecks {
	/// <summary>
	/// Constructor
	/// </summary>
	public GameDecks()
	{
		this.decks = new Dictionary<string, GameDeckDefinition>();
		this.pendingGrowths = new List<GameDeckDefinition>();
	}

	/// <summary>
	/// A reference to the decks used in this game.
	/// </summary>
	/// <value>The decks.</value>
	public Dictionary<string, GameDeckDefinition> decks { get; protected set; }

	/// <summary>
	/// A reference to the confessions in this game.
	/// </summary>
	/// <value>The confessions.</value>
	public GARROTIX.ConfessionPool confessions { get; protected set; }

	/// <summary>
	/// A reference to the scripted people in this game.
	/// </summary>
	/// <value>The scripted people.</value>
	public List<ScriptedPerson> scriptedPeople { get; protected set; }

	/// <summary>
	/// A reference to the stories used in this game.
	/// </summary>
	/// <value>The stories.</value>
	public List<GARROTIX.StoryCard> stories { get; protected set; }

	/// <summary>
	/// A reference to the deadly sins cards used in this game.
	/// </summary>
	/// <value>The sins.</value>
	public GARROTIX.SinCardDealer sins { get; protected set; }

	/// <summary>
	/// Reference to the pending growth cards, which will be announced on season end.
	/// </summary>
	/// <value>The pending growths.</value>
	public List<GameDeckDefinition> pendingGrowths { get; protected set; }

	public IEnumerator Initialize(Game game)
	{
		// Append relies on this field, so Initialize must run before Create or any unlock.
		this.game = game;
		// GameData is read fully at Awake, therefore there is no need to wait on the Start.
		yield return this.ReadData(this.game.data);
	}

	/// <summary>
	/// Reads the decks and their sins.
	/// </summary>
	/// <returns>The data.</returns>
	/// <param name="gd">Gd.</param>
	public IEnumerator ReadData(GameData gd)
	{
		// fetch decks
		SOLDANO.CSVReader decksReader = new SOLDANO.CSVReader(gd.decks.bytes);
		for (int i = 0; i < decksReader.data.Count; i++)
		{
			SOLDANO.CSVData row = decksReader.data[i];
			GameDeckDefinition deck = new GameDeckDefinition();
			deck.LoadCSV(row);
			// If two rows share a deck name, the later row replaces the earlier one.
			this.decks[deck.name] = deck;
		}

		yield return null;

		// Read Sins before SinCardDealer setup
		foreach (KeyValuePair<string, GameDeckDefinition> pair in this.decks)
		{
			// Sins are loaded only for non-selector decks, one frame per deck.
			if (!pair.Value.isSelector)
			{
				pair.Value.LoadSins();
				yield return null;
			}
		}

		// Sin streams, and their sins, go to their decks
		List<GARROTIX.SinStreamData> streams = new SOLDANO.CSVReader(gd.sinStreams.bytes).data.ConvertAll(GARROTIX.SinStreamData.FromCSV);
		// Each stream's deck name must exist in decks, or the indexer throws.
		streams.ForEach(x => this.decks[x.deck].sinStreams.Add(x));
		// Each entry's StreamID must match a loaded stream; otherwise Find returns null and the
		// call throws.
		new SOLDANO.CSVReader(gd.sinStreamsEntries.bytes).data.ForEach(x => streams.Find(s => s.id == x.IntValue("StreamID")).LoadSin(x, this.game.sins));
	}

	/// <summary>
	/// Create the instances and references to ready-to-play decks.
	/// </summary>
	/// <param name="game">Game.</param>
	/// <param name="names">Names.</param>
	public void Create(Game game, NameManager names)
	{
		this.confessions = new GARROTIX.ConfessionPool();
		this.scriptedPeople = new List<ScriptedPerson>();
		this.stories = new List<GARROTIX.StoryCard>();

		this.sins = new GARROTIX.SinCardDealer(game);

		foreach (KeyValuePair<string, GameDeckDefinition> pair in this.decks)
		{
			GameDeckDefinition gdd = pair.Value;
			// Every deck gets its people and a Reset(false); only decks in use are appended to the
			// run.
			gdd.CreatePeople(names);
			gdd.Reset(false);

			if (gdd.isInUse)
			{
				this.Append(gdd);
			}
		}
	}

	/// <summary>
	/// Gets the deck instance by supplied id.
	/// </summary>
	/// <returns>The deck.</returns>
	/// <param name="id">Identifier.</param>
	public GameDeckDefinition GetDeck(string id)
	{
		if (this.decks.ContainsKey(id))
		{
			return this.decks[id];
		}


		// An unknown id adds an empty deck under that name and returns it, so this never returns
		// null and the lookup itself grows the dictionary.
		this.decks[id] = new GameDeckDefinition();
		this.decks[id].name = id;
		return this.decks[id];
	}

	/// <summary>
	/// Unlocks one or more random-able decks to be played. Returns the name of the deck unlocked.
	/// </summary>
	public GameDeckDefinition UnlockDecks(int season)
	{
		// Unlocks at most one deck: the first non-selector deck not in use, in dictionary order.
		// Returns null when every deck is already in use.
		foreach (KeyValuePair<string, GameDeckDefinition> pair in this.decks)
		{
			GameDeckDefinition gdd = pair.Value;

			if (gdd.isSelector)
				continue;

			if (!gdd.isInUse)
			{
				gdd.isInUse = true;

				// Unlike UnlockDeck, this does not add the deck's situations to the dealer.
				Append(gdd);
				return gdd;
			}
		}
		return null;
	}

	/// <summary>
	/// Unlock the specified deck, must not be already in use.
	/// </summary>
	/// <param name="deckName">Deck name.</param>
	public void UnlockDeck(string deckName)
	{
		if (!this.decks.ContainsKey(deckName))
		{
			UnityEngine.Debug.LogWarning("[GameDecks] Cannot find deck " + deckName + " to unlock.");
			return;
		}

		GameDeckDefinition gdd = this.decks[deckName];
		if (gdd.isInUse)
		{
			UnityEngine.Debug.LogWarning("[GameDecks] Deck " + deckName + " already in use.");
			return;
		}

		gdd.isInUse = true;
		this.Append(gdd, addToSituationDealer: true);
	}

	/// <summary>
	/// Appends the GameDeckDefinition to this context.
	/// </summary>
	/// <param name="gdd">Gdd.</param>
	private void Append(GameDeckDefinition gdd, bool addToSituationDealer = false)
	{
		OccurenceDeck od = new OccurenceDeck();

		// add people
		int i;
		PersonData pd;
		RandomPerson rp;
		for (i = 0; i < gdd.people.Count; i++)
		{
			pd = gdd.people[i];

			rp = ScriptableObject.CreateInstance<RandomPerson>();
			rp.Initialize(this.game);
			rp.InitializeData(pd);
			od.Append(rp);
		}
		// People are shuffled within this deck only, before the deck joins the random pool.
		od.Shuffle();
		this.confessions.random.Append(od);

		// add special
		List<ScriptedPerson> newPeople = new List<ScriptedPerson>();
		for (i = 0; i < gdd.special.Count; i++)
		{
			GARROTIX.CardGraph graph = gdd.special[i];
			ScriptedPerson sp = ScriptedPerson.ParseID(this.game, graph.name);
			newPeople.Add(sp);
		}
		this.scriptedPeople.AddRange(newPeople);

		// add stories
		List<GARROTIX.StoryCard> newStories = new List<GARROTIX.StoryCard>();
		int j;
		LORNEREX.Story story;
		GARROTIX.StoryCard sc;
		for (j = 0; j < gdd.stories.Count; j++)
		{
			story = gdd.stories[j];
			sc = new GARROTIX.StoryCard();
			sc.Initialize(this.game, story);

			newStories.Add(sc);
		}
		this.stories.AddRange(newStories);

		// add sins
		this.sins.Append(gdd);

		GARROTIX.StoryCharacterManager storyCharManager = this.game.storyCharManager;

		// add situations if required
		if (addToSituationDealer)
		{
			int j1;
			GARROTIX.SituationID sID;
			for (j1 = 0; j1 < newPeople.Count; j1++)
			{
				sID = new GARROTIX.SituationID();
				sID.type = GARROTIX.ISituation.Type.Scripted;
				sID.deckID = newPeople[j1].graph.deck;
				sID.id = newPeople[j1].graph.name;
				sID.baseWeight = newPeople[j1].graph.initialWeight;

				this.game.situations.AddSituation(sID, sID.baseWeight);
			}

			for (int l = 0; l < newStories.Count; l++)
			{
				sID = new GARROTIX.SituationID();
				sID.type = GARROTIX.ISituation.Type.Story;
				sID.deckID = newStories[l].data.deck;
				sID.id = newStories[l].data.name;
				sID.baseWeight = newStories[l].weight;

				this.game.situations.AddSituation(sID, sID.baseWeight);
			}
		}

		// Unlock modifiers run after all of the deck's cards are appended.
		gdd.ApplyUnlockModifiers(this.game);
		storyCharManager.OnDeckUnlocked(gdd.name);
	}

	/// <summary>
	/// Gets the deck scripted person by identifier.
	/// </summary>
	/// <returns>The deck scripted person with id.</returns>
	/// <param name="id">Identifier.</param>
	public GARROTIX.CardGraph GetScriptedPersonById(string id)
	{
		foreach (KeyValuePair<string, GameDeckDefinition> pair in this.decks)
		{
			GARROTIX.CardGraph sp = pair.Value.special.Find(x => x.name == id);
			if (sp != null)
			{
				return sp;
			}
		}

		UnityEngine.Debug.LogWarning("[GameDecks] Cannot find ScriptedPerson (as CardGraph) for id: " + id);
		return null;
	}

	/// <summary>
	/// Gets the story by identifier and deck.
	/// </summary>
	/// <returns>The story by identifier.</returns>
	/// <param name="id">Identifier.</param>
	/// <param name="deck">Deck.</param>
	public LORNEREX.Story GetStoryById(string id, string deck)
	{
		foreach (KeyValuePair<string, GameDeckDefinition> pair in this.decks)
		{
			LORNEREX.Story s = pair.Value.stories.Find(x => x.deck == deck && x.name == id);
			if (s != null)
			{
				return s;
			}
		}

		UnityEngine.Debug.LogWarning("[GameDecks] Cannot find story of id: " + id);
		return null;
	}

	/// <summary>
	/// Gets the random person by Unlocked Deck and Id, separated by a spaced colon.
	/// </summary>
	/// <returns>The random person.</returns>
	/// <param name="refID">Reference I.</param>
	public RandomPerson GetRandomPerson(string refID)
	{
		// The format is "deck:id", e.g. "A:3" gives deck "A" and id 3. Empty pieces are dropped,
		// so "A::3" parses the same. A non-numeric id throws in int.Parse.
		string[] components = refID.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
		if (components.Length != 2)
		{
			UnityEngine.Debug.LogWarning("[GameDecks] Invalid RandomPerson reference id: " + refID);
			return null;
		}

		string deck = components[0];
		int personID = int.Parse(components[1]);

		RandomPerson rp = this.confessions.random.Find(delegate (SOLDANO.Cards.IGameCard pCard)
		{
			RandomPerson r = pCard as RandomPerson;
			// Every card in the random pool must be a RandomPerson here; any other card gives a
			// null r.
			return r.data.deck == deck && r.data.GetID() == personID;
		}) as RandomPerson;

		if (rp == null)
		{
			UnityEngine.Debug.LogWarning("[GameDecks] Cannot find RandomPerson by reference: " + refID);
		}

		return rp;
	}

	/// <summary>
	/// Gets the person data by reference.
	/// </summary>
	/// <returns>The person data.</returns>
	/// <param name="refID">Reference I.</param>
	public PersonData GetPersonData(string refID)
	{
		string[] components = refID.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
		if (components.Length != 2)
		{
			UnityEngine.Debug.LogWarning("[GameDecks] Invalid PersonData reference id: " + refID);
			return null;
		}

		string deck = components[0];
		int personID = int.Parse(components[1]);

		// GetDeck adds an empty deck for an unknown name, so such a reference returns null and
		// leaves that deck behind.
		GameDeckDefinition definition = this.GetDeck(deck);
		PersonData pd = definition.people.Find(delegate (PersonData x) {
			return x.GetID() == personID;
		});

		if (pd == null)
		{
			UnityEngine.Debug.LogWarning("[GameDecks] Cannot find PersonData by reference: " + refID);
		}

		return pd;
	}

	/// <summary>
	/// Gets the unlock decks count.
	/// </summary>
	/// <returns>The unlock decks count.</returns>
	public int GetUnlockDeckCount()
	{
		int counter = 0;
		foreach (KeyValuePair<string, GameDeckDefinition> pair in this.decks)
		{
			if (pair.Value.isInUse)
				counter++;
		}

		return counter;
	}

	/// <summary>
	/// Resets this context.
	/// </summary>
	public void Reset()
	{
		// Resets the existing cards in place; HardReset resets the definitions instead.
		this.confessions.Reset();
		this.scriptedPeople.ForEach(x => x.Reset());
		this.stories.ForEach(x => x.Reset());
		this.sins.NormalizeOccurences();
	}

	public void HardReset()
	{
		foreach (KeyValuePair<string, GameDeckDefinition> pair in this.decks)
		{
			pair.Value.Reset(true);
		}
	}

	/// <summary>
	/// Transforms this instance to a JSON object.
	/// </summary>
	public SimpleJSON.JSONNode ToJSON()
	{
		SimpleJSON.JSONClass root = new SimpleJSON.JSONClass();
		SimpleJSON.JSONArray gameDecksArray = new SimpleJSON.JSONArray();
		foreach (KeyValuePair<string, GameDeckDefinition> pair in this.decks)
		{
			// Selector decks are not saved.
			if (pair.Value.isSelector)
				continue;

			gameDecksArray.Add(pair.Value.ToJSON());
		}
		root["gameDecks"] = gameDecksArray;
		root["sinDealer"] = this.sins.ToJSON();
		root["confessions"] = this.confessions.ToJSON();

		SimpleJSON.JSONArray peopleArray = new SimpleJSON.JSONArray();
		for (int i = 0; i < this.scriptedPeople.Count; i++)
		{
			peopleArray.Add(this.scriptedPeople[i].ToJSON());
		}
		root["scriptedPeople"] = peopleArray;

		SimpleJSON.JSONArray storiesArray = new SimpleJSON.JSONArray();
		for (int i = 0; i < this.stories.Count; i++)
		{
			storiesArray.Add(this.stories[i].ToJSON());
		}
		root["stories"] = storiesArray;

		SimpleJSON.JSONArray growths = new SimpleJSON.JSONArray();
		for (int i = 0; i < this.pendingGrowths.Count; i++)
		{
			growths.Add(new SimpleJSON.JSONData(this.pendingGrowths[i].name));
		}
		root["pendingGrowths"] = growths;
		return root;
	}

	/// <summary>
	/// Reads a JSON object to this instance.
	/// </summary>
	/// <param name="root">Root.</param>
	public void FromJSON(SimpleJSON.JSONNode root)
	{
		SimpleJSON.JSONArray gameDeckArray = root["gameDecks"].AsArray;
		for (int i = 0; i < gameDeckArray.Count; i++)
		{
			string deckName = gameDeckArray[i]["name"];
			// Decks named in the save but absent from the data are created empty by GetDeck.
			GameDeckDefinition gdd = this.GetDeck(deckName);
			gdd.FromJSON(gameDeckArray[i]);

			// Each saved deck's people are appended to the settlement list, which is not cleared
			// here.
			this.game.settlement.allPeopleData.AddRange(gdd.people);
		}

		this.sins = new GARROTIX.SinCardDealer(game);
		this.sins.FromJSON(root["sinDealer"], null);

		this.confessions = new GARROTIX.ConfessionPool();
		this.confessions.FromJSON(root["confessions"]);

		this.scriptedPeople = new List<ScriptedPerson>();
		SimpleJSON.JSONArray peopleArray = root["scriptedPeople"].AsArray;
		for (int i = 0; i < peopleArray.Count; i++)
		{
			// Saved entries that do not parse as a ScriptedPerson are dropped.
			ScriptedPerson sp = Factory.CardFromJSON(peopleArray[i]) as ScriptedPerson;
			if (sp != null)
			{
				this.scriptedPeople.Add(sp);
			}
		}

		this.stories = new List<GARROTIX.StoryCard>();
		SimpleJSON.JSONArray stories = root["stories"].AsArray;
		for (int i = 0; i < stories.Count; i++)
		{
			GARROTIX.StoryCard sc = Factory.CardFromJSON(stories[i]) as GARROTIX.StoryCard;
			if (sc != null)
			{
				this.stories.Add(sc);
			}
		}

		this.pendingGrowths = new List<GameDeckDefinition>();
		SimpleJSON.JSONArray growths = root["pendingGrowths"].AsArray;
		for (int i = 0; i < growths.Count; i++)
		{
			string name = growths[i];
			// Pending growths naming an unknown deck are skipped with a warning.
			if (this.decks.ContainsKey(name))
			{
				this.pendingGrowths.Add(this.decks[name]);
			}
			else
			{
				UnityEngine.Debug.LogWarning("[GameDecks] Cannot find deck for pending growth: " + name);
			}
		}

	}

	Game game;
}
