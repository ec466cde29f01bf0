/*
 * Queues game-event interrupts per loop point and plays them as coroutines that wait until their
 * popup or view is gone. Schedule plays EndDay, EndGame and Now events at once and queues the
 * rest; Flush takes everything queued for one point and plays it in order. ToJSON and FromJSON
 * save and restore the queues, storing each interrupt as Unity JSON text inside a SimpleJSON tree.
 */
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Events;

namespace GARROTIX {
  public class LoopInterrupts {
    public enum Point {
      BeforeDayStart,
      SituationEnd,
      SeasonTransition,
      Now,
      BeforeNightPassing
    };

    private Game game = null;
    /// <summary>
    /// Lists are created the first time their point is used; a point with no list counts as empty.
    /// </summary>
    private Dictionary<Point, List<ILoopInterrupt>> events;

    public LoopInterrupts(Game game) {
      this.game = game;

      events = new Dictionary<Point, List<ILoopInterrupt>>();
    }

    /// <summary>
    /// The callback runs synchronously, and only when the interrupt is queued; immediate plays
    /// ignore it.
    /// </summary>
    public void Schedule(GameEventInterrupt gei, Point eventPoint,
        UnityAction callback = null) {
      if (gei.type == ScriptNodes.GameEventNode.Type.EndDay ||
          gei.type == ScriptNodes.GameEventNode.Type.EndGame ||
          eventPoint == Point.Now) {
        game.StartCoroutine(PlayEvent(gei));
      } else {
        if (!events.ContainsKey(eventPoint)) {
          events[eventPoint] = new List<ILoopInterrupt>();
        }

        events[eventPoint].Add(gei);
        if (callback != null) {
          callback();
        }
      }
    }

    public int PeekRoutineCount(Point eventPoint) {
      if (events.ContainsKey(eventPoint)) {
        return events[eventPoint].Count;
      } else {
        return 0;
      }
    }

    /// <summary>
    /// Entries are copied and removed from the stored list before any plays. Interrupts scheduled
    /// meanwhile land in that same list and wait for a later flush. The callback runs at the end,
    /// and also when the point was never scheduled.
    /// </summary>
    public IEnumerator Flush(Point iPoint, UnityAction callback = null) {
      if (!events.ContainsKey(iPoint)) {
        if (callback != null) {
          callback();
        }
        yield break;
      }

      List<ILoopInterrupt> entries = events[iPoint];
      List<ILoopInterrupt> toConsume = new List<ILoopInterrupt>();
      for (int i = 0; i < entries.Count; ++i) {
        toConsume.Add(entries[i]);
      }
      toConsume.ForEach((x) => entries.Remove(x));

      for (int i = 0; i < toConsume.Count; ++i) {
        // Anything that is not a GameEventInterrupt has already been removed, so it is dropped
        // after the warning.
        if (toConsume[i] is GameEventInterrupt) {
          GameEventInterrupt gei = toConsume[i] as GameEventInterrupt;
          yield return PlayEvent(gei);
        } else {
          Debug.LogWarning(
              "[LoopInterrupts] Could not handle unknown entry: " + toConsume[i]);
        }
      }

      if (callback != null) {
        callback();
      }
    }

    /// <summary>
    /// Each popup case polls its spawned object once per frame until the reference compares equal
    /// to null.
    /// </summary>
    private IEnumerator PlayEvent(GameEventInterrupt gei) {
      switch (gei.type) {
      case ScriptNodes.GameEventNode.Type.EndDay: {
        DayEndingPopup dep = DayEndingPopup.SpawnEvent(game.rt,
            game.strings.GetString(gei.id), true);
        while (dep != null) {
          yield return null;
        }
        break;
      }
      case ScriptNodes.GameEventNode.Type.Letter: {
        string header = game.strings.GetString(gei.id + "_header");
        string content = game.strings.GetString(gei.id);
        string signature = game.strings.GetString(gei.id + "_signature");
        Letter l = Letter.Spawn(game.rt, header, content, signature);
        while (l != null) {
          yield return null;
        }
        break;
      }
      case ScriptNodes.GameEventNode.Type.Popup: {
        InfoPopup ip = InfoPopup.Spawn(game.rt, game.strings.GetString(gei.id));
        while (ip != null) {
          yield return null;
        }
        break;
      }
      // Shows the improvement popup only for decks flagged for it; otherwise it finishes at once.
      case ScriptNodes.GameEventNode.Type.Improvement: {
        GameDeckDefinition gdd = game.decks.GetDeck(gei.id);
        if (gdd.unlockTriggersPopup) {
          yield return ImprovementPopup.DoRoutine(game, gdd);
        }
        break;
      }
      case ScriptNodes.GameEventNode.Type.EndGame: {
        game.loop.EndGame(gei.id);
        break;
      }
      // Pauses time, clears the situation buffer, completes the current confession pool and marks
      // the season as ending. It then starts the season routine with the upgrade deck and does not
      // wait for it.
      case ScriptNodes.GameEventNode.Type.ParishUpgrade: {
        game.time.SetPaused(true);
        game.situations.situationBuffer.Reset();
        game.decks.confessions.CompleteCurrentPool();
        game.time.OverrideLastEvent(GameTime.Event.OnSeasonWillEnd);

        GameDeckDefinition upgrade = game.decks.GetDeck(gei.id);
        game.StartCoroutine(EndSeasonRoutine.Run(game, upgrade));
        game.tracker.SendParishUpgrade(game, upgrade.name);

        break;
      }
      case ScriptNodes.GameEventNode.Type.BurnOnStake: {
        BurnOnStakePopup bosp = BurnOnStakePopup.Spawn(game.rt,
            game.strings.GetString(gei.id), true);
        while (bosp != null) {
          yield return null;
        }
        break;
      }
      case ScriptNodes.GameEventNode.Type.ConfessionChallengeBanner: {
        ConfessionChallengeView ccv = ConfessionChallengeView.Spawn(game, gei.id);
        while (ccv != null) {
          yield return null;
        }
        break;
      }
      } // switch

      // After it triggers an ending, this coroutine never finishes, so a Flush playing it never
      // reaches later entries or its callback.
      if (gei.triggersEnding) {
        game.loop.EndGame(gei.endingId);
        while (true) {
          yield return null;
        }
      }
    }

    /// <summary>
    /// Each point is written as its integer enum value, with a list of entries holding type "event"
    /// and the interrupt's Unity JSON; any other interrupt is skipped with a warning.
    /// </summary>
    public JSONNode ToJSON() {
      JSONNode root = new JSONClass();

      JSONArray events = new JSONArray();
      foreach (KeyValuePair<Point, List<ILoopInterrupt>> tuple in this.events) {
        JSONClass entry = new JSONClass();

        entry["point"].AsInt = (int) tuple.Key;
        JSONArray interrupts = new JSONArray();
        for (int i = 0; i < tuple.Value.Count; ++i) {
          ILoopInterrupt interrupt = tuple.Value[i];

          JSONClass jsonInterrupt = new JSONClass();
          if (interrupt is GameEventInterrupt) {
            jsonInterrupt["type"] = "event";
            jsonInterrupt["object"] = JsonUtility.ToJson(interrupt as GameEventInterrupt);
          } else {
            Debug.LogWarning(
                "[LoopInterrupts] Unrecognized object while serializing.");
            continue;
          }
          interrupts.Add(jsonInterrupt);
        }

        entry["routines"] = interrupts;
        events.Add(entry);
      }

      root["routines"] = events;

      return root;
    }

    /// <summary>
    /// Replaces the list of each point found in the data and leaves other points as they are. The
    /// stored integer is cast back to Point, so it depends on the enum keeping its order.
    /// </summary>
    public void FromJSON(JSONNode root) {
      JSONArray routines = root["routines"].AsArray;
      for (int i = 0; i < routines.Count; ++i) {
        JSONNode routine = routines[i];

        Point point = (Point)routine["point"].AsInt;
        List<ILoopInterrupt> list = new List<ILoopInterrupt>();

        JSONArray events = routine["routines"].AsArray;
        for (int j = 0; j < events.Count; ++j) {
          JSONNode interrupt = events[j];

          string type = interrupt["type"];
          if (type == "event") {
            GameEventInterrupt gei = JsonUtility.FromJson<GameEventInterrupt>(
                interrupt["object"]);
            list.Add(gei);
          } else {
            Debug.LogWarning(
                "[LoopInterrupts] Unrecognized object when deserializing.");
          }
        }
        this.events[point] = list;
      }
    }
  }
}
