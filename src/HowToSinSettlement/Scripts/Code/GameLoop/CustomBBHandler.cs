/*
 * Routes events raised while node content runs to the game systems: the general Handle tests the
 * runtime type and calls the matching overload. Each overload returns true once it has dealt with
 * the event. False comes back for unknown types, failed callbacks, unhandled custom strings, deck
 * actions other than Add, and when card modifiers make an ending available. Several overloads swap
 * the confessionary callback or start coroutines, so their effects may finish after Handle
 * returns.
 */
using LORNEREX;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace GARROTIX {
  public class CustomBBHandler {

    private Game game;

    public CustomBBHandler(Game game) {
      this.game = game;
    }

    /// <summary>
    /// A null event passes none of the is tests and only logs a warning before returning false.
    /// </summary>
    public bool Handle(IBBEvent bbEvent) {
      if (bbEvent is ContentNodes.CardNodeEvent) {
        return Handle(bbEvent as ContentNodes.CardNodeEvent);
      } else if (bbEvent is CallbackCardEvent) {
        return Handle(bbEvent as CallbackCardEvent);
      } else if (bbEvent is ScriptNodes.GameEventEvent) {
        return Handle(bbEvent as ScriptNodes.GameEventEvent);
      } else if (bbEvent is FlowNodes.PromiseEvent) {
        return Handle(bbEvent as FlowNodes.PromiseEvent);
      } else if (bbEvent is ContentNodes.SubscriptionEvent) {
        return Handle(bbEvent as ContentNodes.SubscriptionEvent);
      } else if (bbEvent is ScriptNodes.TimeEvent) {
        return Handle(bbEvent as ScriptNodes.TimeEvent);
      } else if (bbEvent is ScriptNodes.StringEvent) {
        return Handle(bbEvent as ScriptNodes.StringEvent);
      } else if (bbEvent is ContentNodes.ImpersonateEvent) {
        return Handle(bbEvent as ContentNodes.ImpersonateEvent);
      } else if (bbEvent is ConfessionViewEvent) {
        return Handle(bbEvent as ConfessionViewEvent);
      } else if (bbEvent is FlowEndEvent) {
        return Handle(bbEvent as FlowEndEvent);
      } else if (bbEvent is QuestNodes.DeckEvent) {
        return Handle(bbEvent as QuestNodes.DeckEvent);
      }
      Debug.LogWarning("[CustomBBHandler] Unhandled type of event: " + bbEvent);
      return false;
    }

    /// <summary>
    /// Expects at least eight modifiers and skips zeros. Indices 0 to 6 map through
    /// idxToCategoryName to sin categories and shift them by the value; index 7 is money booked on
    /// the purse under the receipt. Example: {0,3,0,0,0,0,0,-10} raises the category at index 1 by
    /// 3 and records a -10 transaction. If an ending then becomes available, EndGame starts and
    /// false is returned.
    /// </summary>
    public bool Handle(ContentNodes.CardNodeEvent cardEvent) {
      List<int> mods = cardEvent.modifiers;
      for (int i = 0; i < 8; ++i) {
        if (mods[i] == 0) {
          continue;
        }

        if (i < 7 /* ignore the '$' symbol */) {
          string name = ContentNodes.CardNode.idxToCategoryName[i];
          DeadlySinCategory category = game.sins.GetCategoryByOldId(name);
          category.Delta(mods[i]);
        } else {
          game.purse.AddTransaction(cardEvent.receipt, mods[i]);
        }
      }

      DeadlySinCategory endCategory = null;
      string eventID = game.sins.EndGameAvailable(ref endCategory);
      if (eventID != null) {
        game.loop.EndGame(eventID, endCategory);
        return false;
      }

      return true;
    }

    /// <summary>
    /// The node's line is shown blocked for the active person before the call runs, so the card
    /// appears even when DoCall fails.
    /// </summary>
    public bool Handle(CallbackCardEvent callbackEvent) {
      ContentNodes.CallbackCardNode node = callbackEvent.node;
      ISituation active = Game.Get().situationHandler.GetActive();
      IPerson person = active.GetPerson();

      game.confessionary.card.ShowBlocked(node.line, person);
      if (!game.callbacks.DoCall(node)) {
        Debug.LogWarning("[CustomBBHandler] Unhandled callback call: " + node.callbackID);
        return false;
      }

      return true;
    }

    /// <summary>
    /// The scheduler plays EndDay, EndGame and Now events at once and queues the others.
    /// </summary>
    public bool Handle(ScriptNodes.GameEventEvent gameEvent) {
      game.loop.interrupts.Schedule(
          gameEvent.interrupt, gameEvent.iPoint, gameEvent.callback);

      return true;
    }

    public bool Handle(FlowNodes.PromiseEvent promiseEvent) {
      Promises promises = game.situations.promises;
      promises.AddPromise(promiseEvent.promise);

      return true;
    }

    public bool Handle(ContentNodes.SubscriptionEvent subscribeEvent) {
      game.purse.AddSubscription(subscribeEvent.subscription);

      return true;
    }

    public bool Handle(ScriptNodes.TimeEvent timeEvent) {
      game.time.SetPaused(timeEvent.paused);

      return true;
    }

    /// <summary>
    /// Handles four built-in IDs: buyChloroform adds 5, completes its tutorial step and schedules a
    /// resupply, and heartsPayment charges the celebration cost and sets every sin category to 50.
    /// Other IDs go to the active situation only when it is scripted; otherwise they are logged and
    /// rejected.
    /// </summary>
    public bool Handle(ScriptNodes.StringEvent stringEvent) {
      if (stringEvent.eventID == "advanceInsightLevel") {
        game.bonuses.AdvanceInsightLevel();
        return true;
      } else if (stringEvent.eventID == "buyChloroform") {
        game.purse.DeltaChloroform(5);
        game.tutorials.Complete(Tutorials.Step.Chloroform);

        MagicPotionResupply.Schedule(game);
        return true;
      } else if (stringEvent.eventID == "heartsPayment") {
        int cost = game.bonuses.heartsCelebrationCost;
        game.purse.AddTransaction("Celebration of Hearts", -cost);
        foreach(DeadlySinCategory category in game.sins.categories) {
          category.Set(50);
        }
        return true;
      } else if (stringEvent.eventID == "tutorialSwapBalance") {
        game.StartCoroutine(game.topPanel.sinCategories.SwapThumbViewWithWait());
        return true;
      } else {
        ISituation active = game.situationHandler.GetActive();
        if (active.type == ISituation.Type.Scripted) {
          ScriptedSituation sit = active as ScriptedSituation;
          return sit.HandleCustomEvent(stringEvent.eventID);
        } else {
          Debug.LogWarning(
            "[CustomBBHandler] Unhandled event: " + stringEvent.eventID);
          return false;
        }
      }
    }

    /// <summary>
    /// Casts the active situation to a story and switches the story's current character. A one-shot
    /// listener ignores events until PersonEntered, then restores the previous listener and tells
    /// the node the switch happened.
    /// </summary>
    public bool Handle(ContentNodes.ImpersonateEvent impEvent) {
      ContentNodes.ImpersonateNode node = impEvent.node;
      ISituation sit = game.situationHandler.GetActive();
      StoryCard card = (sit as StorySituation).story;
      Story story = card.data;
      IPerson person = story.characters[node.characterIdx].person;
      story.currentCharacter = node.characterIdx;

      UnityAction<Confessionary.Event> cachedCB = game.confessionary.callback;
      game.confessionary.RegisterCallback(
          delegate(Confessionary.Event cEvent) {
            if (cEvent != Confessionary.Event.PersonEntered) {
              return;
            }

            game.confessionary.RegisterCallback(cachedCB);
            node.OnCharacterSwitched();
          }
      );
      game.confessionary.BringIn(person);

      return true;
    }

    /// <summary>
    /// A null person falls back to the active situation's person. A card node is shown directly;
    /// otherwise the random situation's sin is marked active, preprocessed and shown. A missing sin
    /// is only logged, and true is returned either way.
    /// </summary>
    public bool Handle(ConfessionViewEvent viewEvent) {
      IPerson person = null;
      if (viewEvent.person == null) {
        ISituation active = game.situationHandler.GetActive();
        person = active.GetPerson();
      } else {
        person = viewEvent.person;
      }

      if (viewEvent.cardNode != null) {
        game.confessionary.card.Show(viewEvent.cardNode, person);
      } else {
        RandomSituation sit = viewEvent.sinNode.situation;
        Sin sin = sit.GetSin();
        if (sin != null) {
          game.confessionary.card.view.SetActiveCard(viewEvent.sinNode);
          game.confessionary.card.Show(sin.data, RandomSituation.PreprocessSin(sin), person);
        } else {
          Debug.LogWarning("[CustomBBHandler] RandomSituation doesn't have sin.");
        }
      }
      return true;
    }

    /// <summary>
    /// Scripted situations are resolved inside EndFlow's callback, but onSituationDone is called
    /// right after EndFlow returns. Story situations first complete a tutorial step for two named
    /// stories and are then resolved at once. The card callback is cleared even when nothing is
    /// active.
    /// </summary>
    public bool Handle(FlowEndEvent flowEvent) {
      ISituation active = game.situationHandler.GetActive();
      if (active != null) {
        if (active.type == GARROTIX.ISituation.Type.Scripted) {
          ScriptedSituation sc = active as ScriptedSituation;
          sc.EndFlow(delegate() {
              game.situationHandler.OnSituationResolved(active);
          });
          game.onSituationDone(sc);
        } else if (active.type == GARROTIX.ISituation.Type.Story) {
          StorySituation story = active as StorySituation;
          if (story.story.data.name == "Jack of Spades" && story.story.data.currentStage == "First") {
            game.tutorials.Complete(Tutorials.Step.FirstAceCard);
          } else if (story.story.data.name == "WifeTutorial") {
            game.tutorials.Complete(Tutorials.Step.Wife);
          }
          game.situationHandler.OnSituationResolved(story);
          game.onSituationDone(story);
        }
      }
      game.confessionary.card.SetCallback(null);

      return true;
    }

    /// <summary>
    /// Only Add is acted on. A deck already in use is left alone but still counts as handled.
    /// Growth decks queue a ParishUpgrade for the situation's end, other decks except Hamlet queue
    /// an Improvement, and Hamlet is only reported to the tracker; each of these decks is then
    /// unlocked.
    /// </summary>
    public bool Handle(QuestNodes.DeckEvent deckEvent) {
      QuestNodes.DeckTrigger.DeckAction action = deckEvent.action;
      if (action == QuestNodes.DeckTrigger.DeckAction.Add) {
        GameDeckDefinition gdd = game.decks.GetDeck(deckEvent.name);
        if (gdd.isInUse) {
          Debug.LogWarning("[CustomBBHandler] Deck " + gdd.name + " already in use.");
          return true;
        }

        if (gdd.IsGrowthDeck()) {
          GameEventInterrupt gei = new GameEventInterrupt();
          gei.id = deckEvent.name;
          gei.type = ScriptNodes.GameEventNode.Type.ParishUpgrade;
          game.loop.interrupts.Schedule(gei, LoopInterrupts.Point.SituationEnd, null);
        } else if (gdd.name != "Hamlet") {
          GameEventInterrupt gei = new GameEventInterrupt();
          gei.id = deckEvent.name;
          gei.type = ScriptNodes.GameEventNode.Type.Improvement;
          game.loop.interrupts.Schedule(gei, LoopInterrupts.Point.SituationEnd, null);
        } else if (gdd.name == "Hamlet") {
          // HACK: at this point, we shall advocate a differentiated handling of deck unlocks
          game.tracker.SendParishUpgrade(game, gdd.name);
        }

        game.decks.UnlockDeck(deckEvent.name);
        return true;
      }

      return false;
    }
  }
}
