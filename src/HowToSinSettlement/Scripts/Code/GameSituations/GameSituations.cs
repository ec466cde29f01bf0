/*
 * Base for situation handlers: it holds the game and the active situation. Bind makes the handler
 * the game's current one and the confessionary's listener. When a person enters, a generic
 * situation books a one-unit transaction under its ID, and then the active situation plays.
 */
using UnityEngine;
using UnityEngine.Events;

namespace GARROTIX {
  public abstract class ISituationHandler {
    protected ISituation active;
    protected Game game;

    protected ISituationHandler() {
    }

    public virtual void Initialize(Game game) {
      this.game = game;
    }

    public ISituation GetActive() {
      return active;
    }

    public virtual void Bind() {
      game.situationHandler = this;
      game.confessionary.RegisterCallback(OnConfessionaryAction);
    }

    void OnConfessionaryAction(Confessionary.Event cEvent) {
      if (cEvent == Confessionary.Event.PersonEntered) {
        // HACK: Should be handled elsewhere...
        ISituation situation = game.situationHandler.GetActive();
        if (ISituation.IsGenericSituation(situation.type)) {
          game.purse.AddTransaction(situation.GetID(), 1, "忏悔服务");
        }

        active.Play();
      }
    }

    public virtual void OnSituationResolved(ISituation situation) {
      active = null;
    }
  }
}
