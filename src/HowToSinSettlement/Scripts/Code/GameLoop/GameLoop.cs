/*
 * Runs the workday as the situation handler. At StartWork it binds itself and brings in the next
 * person. Each resolved situation then either ends the game, or flushes interrupts queued for the
 * situation's end and goes on to end the season, end the day, or start the next situation and
 * save. The interrupted flag stops this chain: EndGame sets it, NextSituation refuses to run while
 * it is set, and StartWork and season start clear it. Only the interrupt queues are saved to and
 * loaded from JSON.
 */
using System.Collections;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Events;

namespace GARROTIX {
  public class GameLoop : ISituationHandler {
    public LoopInterrupts interrupts { get; protected set; }
    public bool interrupted { get; protected set; }

    public GameLoop() {}

    public override void Initialize(Game game) {
      base.Initialize(game);

      interrupts = new LoopInterrupts(game);
      interrupted = false;
    }

    /// <summary>
    /// At EndWork, time is paused unless the loop is interrupted; other time events are ignored.
    /// </summary>
    public void OnTimeEvent(GameTime.Event timeEvent) {
      if (timeEvent == GameTime.Event.StartWork) {
        interrupted = false;
        Bind();
        NextSituation();
      } else if (timeEvent == GameTime.Event.EndWork) {
        if (interrupted) {
          return;
        }

        game.time.SetPaused(true);
      } else if (timeEvent == GameTime.Event.OnSeasonWillStart) {
        interrupted = false;
        game.decks.confessions.Replenish();
        interrupted = false;
      }
    }

    public void NextSituation() {
      if (interrupted) {
        Debug.LogWarning("[GameLoop] NextSituation shouldn't be called while interrupted.");
        return;
      }

      BucketSnapshot snapshot = null;
      // The snapshot is taken before GetNext, so the watcher receives the buckets as they were
      // before the pick.
      if (Cheats.allowSinReporting) {
        snapshot = game.situations.GetSnapshot();
      }
      active = game.situations.GetNext();
      IPerson person = active.GetPerson();
      // A random story person who has no story yet gets the active story's data before being
      // shown.
      if (person is RandomStoryPerson) {
        RandomStoryPerson rp = person as RandomStoryPerson;
        if (!rp.IsAssigned()) {
          StorySituation story = active as StorySituation;
          rp.Assign(story.story.data);
          Debug.LogWarning("[GameLoop] RandomStoryPerson wasn't assigned. We reassigned...");
        }
      }

      game.confessionary.BringIn(person);

      if (Cheats.allowSinReporting) {
        game.situationWatcher.OnSituationPlayed(active, snapshot);
      }
    }

    /// <summary>
    /// An available ending takes precedence, and then no further situation is started.
    /// </summary>
    public override void OnSituationResolved(ISituation situation) {
      base.OnSituationResolved(situation);

      DeadlySinCategory category = null;
      string id = game.sins.EndGameAvailable(ref category);
      if (id != null) {
        EndGame(id, category);
        return;
      }
      game.StartCoroutine(HandleSituationResolved());
    }

    /// <summary>
    /// The person is removed only when interrupts are queued for the situation's end, and before
    /// they play. Season end comes before day end. After either routine starts, or while
    /// interrupted, this routine stops without bringing anyone in.
    /// </summary>
    private IEnumerator HandleSituationResolved() {
      game.missions.Recheck(false);

      LoopInterrupts.Point pt = LoopInterrupts.Point.SituationEnd;
      bool hasRoutines = interrupts.PeekRoutineCount(pt) > 0;
      if (hasRoutines) {
        yield return game.confessionary.RemovePersonAsync();
        yield return interrupts.Flush(LoopInterrupts.Point.SituationEnd);
      }

      if (game.IsAtSeasonEnd(false)) {
        game.time.OnSeasonWillEnd();
        game.time.SetPaused(true);

        game.StartCoroutine(EndSeasonRoutine.Run(game));
        yield break;
      }

      if (interrupted) {
        yield break;
      }

      if(game.time.IsAtEndOfWork()) {
        game.StartCoroutine(EndDayRoutine.Run(game));
      } else {
        NextSituation();
        SaveManager.Save(game);
      }
    }

    public void SetInterrupted(bool interrupted) {
      this.interrupted = interrupted;
    }

    /// <summary>
    /// Interrupted is set first, so the loop stops even when the ending is unknown and no screen
    /// appears. Confirm records the ending, resets and saves; abort opens the main menu.
    /// </summary>
    public void EndGame(string endingID, DeadlySinCategory category = null) {
      interrupted = true;

      UnityAction confirm = () => {
        game.endings.OnEndingOccured(endingID);
        game.time.OnPriesthoodEnd(endingID);
        game.Reset();

        SaveManager.Save(game);
      };
      UnityAction abort = () => {
        MainMenu.Spawn(game, game.rt, true);
      };

      if (game.endings.Get(endingID) != null) {
        EndGameScreen.Spawn(game, endingID, category, confirm, abort);
      }
    }

    public JSONNode ToJSON() {
      JSONNode root = new JSONClass();

      root["interrupts"] = interrupts.ToJSON();

      return root;
    }

    public void FromJSON(JSONNode root) {
      interrupts.FromJSON(root["interrupts"]);
    }
  }
}
