/*
 * ScriptableObject holding the in-game clock and calendar (season, day, hours, minutes) together
 * with playtime stats and the history of tries. Update advances time by Time.fixedDeltaTime scaled
 * by realTimeToGameTime. It fires StartWork and EndWork through onGameEvent, each once until
 * AdvanceDay, RestartDay or a new season clears the eventTriggered flags. The other events are
 * raised directly by the methods that move the calendar. Initialize must run before Update, Reset
 * or FromJSON, because it allocates eventTriggered and history. ToJSON and FromJSON save the
 * clock, flags and last event, and PostGameLoad resumes play from that last event.
 */
using SOLDANO;
using SimpleJSON;
using UnityEngine;

[CreateAssetMenu(menuName = "GARROTIX/GameTime", fileName = "New GameTime")]
public class GameTime : ScriptableObject
{
    public enum Event
    {
        StartNewGame,
        OnSeasonWillStart,
        StartWork,
        EndWork,
        OnWorkEndMenuShown,
        OnDayWillEnd,
        OnDayEnded,
        OnSeasonWillEnd,
        EnterTavern,
        EnterFinances,    
        Count,
    }

    public enum Season
    {
        Spring,
        Summer,
        Autumn,
        Winter,
        Any,
    }

    public delegate void OnGameEvent(Event gameEvent);

    /// <summary>
    /// Game minutes per real second. At 210, one real second is 3.5 game minutes, so the default
    /// 300-minute work span takes about 86 real seconds.
    /// </summary>
    public static float realTimeToGameTime = 210f;
    public static float confessionStart = 9f;
    /// <summary>
    /// This field is static, so every GameTime shares it. ExtendConfessions adds to it, Reset puts
    /// it back to 5, and saves store and restore it.
    /// </summary>
    public static float confessionHours = 5f;
    static bool debug = false;

    [HideInInspector] public float totalTimePlayed;
    [HideInInspector] public float currentSeasonTime;

    public Event lastTriggeredEvent { get; protected set; }
    
    /// <summary>
    /// One flag per Event value, indexed by (int)event; null until Initialize runs.
    /// </summary>
    bool[] eventTriggered = null;
    public OnGameEvent onGameEvent;
    /// <summary>
    /// Game minutes since midnight of the current day; hours and minutes are derived from it on
    /// each unpaused Update.
    /// </summary>
    float accum = 0.0f;

    public int season;
    public int day { get; protected set; }
    public int hours { get; protected set; }
    public int minutes { get; protected set; }

    public bool isPaused { get; protected set; }
    public GameHistory history { get; protected set; }
    public GameHistory.Entry currentTry { get; protected set; }


    public void Initialize()
    {
        eventTriggered = new bool[(int)Event.Count];
        onGameEvent = null;
        history = new GameHistory();
        isPaused = true;
    }

    public void OnFirstRun()
    {
        Reset();
        OnNewGame();

        if(onGameEvent != null)
            onGameEvent(GameTime.Event.OnSeasonWillStart);
    }

    public void OnNewGame()
    {
        currentTry = history.CreateEntry();
        
        if(onGameEvent != null)
            onGameEvent(Event.StartNewGame);
    }

    /// <summary>
    /// UpdateTime runs before the pause check, so playtime keeps counting while paused. The work
    /// events are tested against the hours left by the previous tick, before accum advances.
    /// </summary>
    public void Update()
    {
        UpdateTime();

        if (isPaused)
        {
            return;
        }

        bool[] conditions = new bool[(int)Event.Count];
        
        if (onGameEvent != null)
        {
            // The int hours is compared with float sums, which works because they hold whole
            // numbers. With the defaults, StartWork fires at 9 and EndWork at 14.
            if (hours == confessionStart)
            {
                conditions[(int)Event.StartWork] = true;
            }
            else if (hours == confessionStart + confessionHours)
            {
                conditions[(int)Event.EndWork] = true;
            }
        }

        float deltaTime       = Time.fixedDeltaTime;
        // Each call adds one fixed step's worth of time, whatever the frame time. For example, a
        // 0.02 s step gives 0.02 / 60 * 210 = 0.07 game minutes.
        float deltaTimeInMinutes = (deltaTime / 60.0f)*realTimeToGameTime;

        accum += deltaTimeInMinutes;
        
        minutes = Mathf.FloorToInt(accum) % 60;
        hours   = Mathf.FloorToInt(accum / 60);

        // Pins the clock at the end of work. With the defaults, accum is held at 840 and the clock
        // stays at 14:00, and EndWork fires on the following tick.
        if(hours == confessionStart + confessionHours)
        {
            minutes = 0;
            accum = hours * 60;
        }
        
        // Wraps the clock back one day when it passes 24 hours.
        if(hours >= 24)
        {
            hours -= 24;
            accum -= 24*60;
        }

        // Each newly met condition fires once and becomes lastTriggeredEvent. Its flag is set even
        // when no listener is attached.
        for (int i = 0; i < (int)Event.Count; ++i)
        {
            if (conditions[i] && !eventTriggered[i])
            {
                Event gameEvent = (Event)i;
                

                eventTriggered[i] = true;
                lastTriggeredEvent = gameEvent;

                if (onGameEvent != null)
                {
                    if (debug)
                        Debug.LogWarning("[GameTime] Triggering event: " + gameEvent);

                    onGameEvent(gameEvent);
                }
                else
                {
                    Debug.LogWarning("[GameTime] Nobody to receive event: " + gameEvent);
                }

                
            }
        }
    }

    /// <summary>
    /// Returns to season 0 and day 1 at confessionStart, paused, with confessionHours back to 5 and
    /// no current try.
    /// </summary>
    public void Reset()
    {
        isPaused = true;
        confessionHours = 5;

        season = 0;

        OnNewSeason();
        currentTry = null;
    }

    public void SetPaused(bool paused)
    {
        isPaused = paused;
    }

    public void OnEnterTavern()
    {
        if(onGameEvent != null)
            onGameEvent(Event.EnterTavern);
    }

    public void OnEnterFinances()
    {
        if(onGameEvent != null)
            onGameEvent(Event.EnterFinances);
    }

    /// <summary>
    /// Both ends are included. With the defaults, hours 9 through 14 count as work time, so the
    /// pinned end-of-work hour still counts.
    /// </summary>
    public bool InWorkTime()
    {
        var workHours = hours;
        
        if(workHours >= confessionStart && workHours <= confessionStart+confessionHours)
            return true;
        
        return false;
    }

    /// <summary>
    /// accum is moved together with hours so the next Update keeps the new time. Unpausing lets
    /// that Update see the end hour and fire EndWork.
    /// </summary>
    public void JumpToEndOfWork()
    {
        if(InWorkTime())
        {
            hours = (int)(confessionStart + confessionHours);
            minutes = 0;
            accum = hours * 60f;
            SetPaused(false);
        }
    }

    public bool IsAtEndOfWork()
    {
        return hours == confessionStart + confessionHours;
    }

    public void OnDayEndedShown()
    {
        lastTriggeredEvent = Event.OnWorkEndMenuShown;
        if(onGameEvent != null)
           onGameEvent(Event.OnWorkEndMenuShown);
    }

    /// <summary>
    /// The order matters here. The clock returns to work start and the flags are cleared, the
    /// situation watcher is told, and OnDayWillEnd is raised while day still holds the old number.
    /// Only then is day incremented and OnDayEnded raised. The clock stays paused.
    /// </summary>
    public void AdvanceDay()
    {
        isPaused = true;

        hours = (int)confessionStart;
        minutes = 0;
        accum = hours * 60f;

        for(int i = 0; i < eventTriggered.Length; ++i)
        {
            eventTriggered[i] = false;
        }

        Game.Get().situationWatcher.OnDayEnd();

        if(onGameEvent != null)
            onGameEvent(Event.OnDayWillEnd);

        day += 1;

        if(onGameEvent != null)
            onGameEvent(Event.OnDayEnded);
    }

    void OnNewSeason()
    {
        isPaused = true;

        day = 1;
        
        hours = (int)confessionStart;
        minutes = 0;
        accum = hours * 60f;

        for(int i = 0; i < eventTriggered.Length; ++i)
        {
            eventTriggered[i] = false;
        }
    }

    public void OnSeasonWillEnd()
    {
        lastTriggeredEvent = Event.OnSeasonWillEnd;
        if(onGameEvent != null)
            onGameEvent(Event.OnSeasonWillEnd);
    }

    /// <summary>
    /// The tracker is sent the season end before the season number changes. Listeners to
    /// OnSeasonWillStart already see the new season and day 1. The situation watcher and the season
    /// playtime are reset after the event.
    /// </summary>
    public void AdvanceSeason()
    {
        var game = Game.Get();
        game.tracker.SendSeasonEnd(game);

        season++;
        OnNewSeason();

        GARROTIX.Tutorials tutorials = game.tutorials;
        if(!tutorials.IsPlayed(GARROTIX.Tutorials.Step.FirstNewSeason))
            tutorials.Complete(GARROTIX.Tutorials.Step.FirstNewSeason);
        
        if(onGameEvent != null)
            onGameEvent(Event.OnSeasonWillStart);

        game.situationWatcher.OnSeasonEnd();
        UpdateSeasonEnd();
    }

    /// <summary>
    /// Season types count from season 1: 1 gives Spring, 4 gives Winter and 5 gives Spring again.
    /// Season 0 and the -1 returned without a try both map to Spring through Mathf.Max.
    /// </summary>
    public Season GetSeasonType()
    {
        var currentSeason = GetCurrentSeason();
        var currentSeasonsIdx = Mathf.Max(0, currentSeason - 1);
        
        return (Season)(currentSeasonsIdx % 4);
    }

    /// <summary>
    /// Season 0 gives Spring directly. Season 1 gives Summer and season 4 gives Spring through the
    /// wrap. The -1 returned without a try gives Summer.
    /// </summary>
    public Season GetNextSeasonType()
    {
        var currentSeason = GetCurrentSeason();
        if(currentSeason == 0)
            return Season.Spring;
        
        var currentSeasonsIdx = Mathf.Max(0, currentSeason - 1);
        var nextSeasonIdx = (currentSeasonsIdx + 1);

        return (Season)(nextSeasonIdx % 4);
    }

    public void SetPriesthoodTry(GameHistory.Entry gameTry)
    {
        currentTry = gameTry;
    }

    /// <summary>
    /// Stores the ending and the absolute end season on the current try and appends it to history.
    /// The try is cleared either way.
    /// </summary>
    public void OnPriesthoodEnd(string endingID)
    {
        isPaused = true;

        if(currentTry != null)
        {
            currentTry.endingID = endingID;
            currentTry.endSeason = currentTry.startSeason + season;

            history.entries.Add(currentTry);
        }
        else
        {
            Debug.LogWarning("[GameTime] Current Try was null, on game end. This entry will be lost.");
        }
        

        currentTry = null;
    }

    public void ExtendConfessions(int count)
    {
        confessionHours += count;
    }

    /// <summary>
    /// The absolute season number is the try's start season plus seasons played in this run. It is
    /// -1, with a warning, when no try is active.
    /// </summary>
    public int GetCurrentSeason()
    {
        if(currentTry != null)
        {
            return currentTry.startSeason + season;
        }
        else
        {
            Debug.LogWarning("[GameTime] Get current season while not playing is not implemented.");
            return -1;
        }
    }

    public void OverrideLastEvent(Event theOverride)
    {
        lastTriggeredEvent = theOverride;
    }

    /// <summary>
    /// Unlike AdvanceDay, this keeps the day number, raises no events and unpauses.
    /// </summary>
    public void RestartDay()
    {
        hours = (int)confessionStart;
        minutes = 0;
        accum = hours * 60f;

        for(int i = 0; i < eventTriggered.Length; ++i)
        {
            eventTriggered[i] = false;
        }

        isPaused = false;
    }

    public JSONNode ToJSON()
    {
        JSONClass root = new JSONClass();
        root["season"].AsInt       = season;
        root["day"].AsInt          = day;
        root["hours"].AsInt        = hours;
        root["minutes"].AsInt      = minutes;
        root["accum"].AsFloat      = accum;
        root["confessionHours"].AsFloat = confessionHours;

        JSONArray events = new JSONArray();

        for (int i = 0; i < eventTriggered.Length; ++i)
        {
            events.Add(new JSONData(eventTriggered[i]));
        }

        root["events"] = events;
        root["lastEvent"].AsInt = (int)lastTriggeredEvent;

        {
            root["history"] = history.ToJSON();
        }

        if(currentTry != null)
        {
            root["currentTry"] = currentTry.ToJSON();
        }

        root["stats"] = StatsToJSON();
             
        return root;
    }

    /// <summary>
    /// eventTriggered must already hold at least as many entries as the saved array. currentTry is
    /// only replaced when the save contains one.
    /// </summary>
    public void FromJSON(JSONNode root)
    {
        season   = root["season"].AsInt;
        day      = root["day"].AsInt;
        hours    = root["hours"].AsInt;
        minutes  = root["minutes"].AsInt;
        accum    = root["accum"].AsFloat;
        confessionHours = root["confessionHours"].AsFloat;

        var events = root["events"].AsArray;

        for (int i = 0; i < events.Count; ++i)
        {
            eventTriggered[i] = events[i].AsBool;
        }

        lastTriggeredEvent = (Event)root["lastEvent"].AsInt;
        history.FromJSON(root["history"]);

        if(root["currentTry"] != null)
        {
            currentTry = new GameHistory.Entry();
            currentTry.FromJSON(root["currentTry"]);
        }

        StatsFromJSON(root["stats"]);
    }

    /// <summary>
    /// Resumes from lastTriggeredEvent. Mid-work resumes the loop behind a pause screen. EndWork
    /// and OnWorkEndMenuShown re-run the end-of-day routine, and OnSeasonWillEnd re-runs the
    /// season-end routine. Any other event is re-raised to listeners. With no active try the main
    /// menu opens.
    /// </summary>
    public void PostGameLoad()
    {
        var game = Game.Get();

        if(currentTry != null)
        {
            if(onGameEvent != null)
            {
                if(lastTriggeredEvent == Event.StartWork)
                {
                    if(currentTry != null)
                    {
                        SetPaused(false);

                        PauseScreen.Spawn(game, game.rt, () => 
                        {
                            game.loop.Bind();
                            game.loop.NextSituation();
                        });
                    }
                    else
                    {
                        MainMenu.Spawn(Game.Get(), Game.Get().rt, true);                
                    }  
                }
            
                else if(lastTriggeredEvent == Event.EndWork)
                {
                    game.StartCoroutine(GARROTIX.EndDayRoutine.Run(game));
                }

                else if(lastTriggeredEvent == Event.OnSeasonWillEnd)
                {
                    game.StartCoroutine(GARROTIX.EndSeasonRoutine.RunFromLoad(game));
                }

                else if(lastTriggeredEvent == Event.OnWorkEndMenuShown)
                {
                    game.StartCoroutine(GARROTIX.EndDayRoutine.RunFromLoad(game));
                }

                else
                {
                    onGameEvent(lastTriggeredEvent);
                }

                if (debug)
                    Debug.LogWarning("[GameTime] Triggering event: " + lastTriggeredEvent);
            }
            else
            {
                Debug.LogWarning("[GameTime] Nobody to receive event: " + lastTriggeredEvent);
            }
        }
        else
        {
            MainMenu.Spawn(Game.Get(), Game.Get().rt, true);
        }
    }

    /// <summary>
    /// "Fall" maps to Autumn. Null, empty and unrecognised strings log a warning and give Any.
    /// </summary>
    public static Season GetSeasonFromString(string str)
    {
        if(string.IsNullOrEmpty(str))
        {
            Debug.LogWarning("[SeasonSinConstraint] Invalid season constraint: " + str);
            return Season.Any;
        }

        if(str == "Spring")
            return Season.Spring;

        if(str == "Summer")
            return Season.Summer;

        if(str == "Fall")
            return Season.Autumn;

        if(str == "Winter")
            return Season.Winter;

        if(str == "Any")
            return Season.Any;

        Debug.LogWarning("[SeasonSinConstraint] Invalid season constraint: " + str);
        return Season.Any;
    }

    /// <summary>
    /// currentSeasonTime grows only while a try is active, and totalTimePlayed grows always. Both
    /// use Time.deltaTime, whereas the clock in Update uses fixedDeltaTime.
    /// </summary>
    void UpdateTime()
    {
        if(currentTry != null)
        {
            currentSeasonTime += Time.deltaTime;
        }

        totalTimePlayed += Time.deltaTime;
    }

    void UpdateSeasonEnd()
    {
        currentSeasonTime = 0;
    }

    JSONNode StatsToJSON()
    {
        JSONClass jsonStats = new JSONClass();
        jsonStats["playTime"].AsFloat = totalTimePlayed;
        jsonStats["currentSeasonTime"].AsFloat = currentSeasonTime;
        return jsonStats;
    }

    void StatsFromJSON(JSONNode root)
    {
        totalTimePlayed = root["playTime"].AsFloat;
        currentSeasonTime = root["currentSeasonTime"].AsFloat;
    }
}
