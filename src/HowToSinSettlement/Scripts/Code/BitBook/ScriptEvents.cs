/*
 * Carries an interrupt, the loop point to schedule it at, and a callback. The scheduler calls that
 * callback only when it queues the interrupt rather than playing it at once.
 */
using LORNEREX;

namespace ScriptNodes {
  public class GameEventEvent: IBBEvent {
    public GARROTIX.GameEventInterrupt interrupt { get ; protected set; }
    public GARROTIX.LoopInterrupts.Point iPoint { get; protected set; }
    public UnityEngine.Events.UnityAction callback { get; protected set; }

    public GameEventEvent(GARROTIX.GameEventInterrupt interrupt,
        GARROTIX.LoopInterrupts.Point iPoint, UnityEngine.Events.UnityAction callback) {
      this.interrupt = interrupt;
      this.iPoint = iPoint;
      this.callback = callback;
    }
  }
}
