/*
 * Asks to pause or resume game time; the handler passes the flag straight on.
 */
using LORNEREX;

namespace ScriptNodes {
  public class TimeEvent: IBBEvent {
    public bool paused { get; protected set; }

    public TimeEvent(bool paused) {
      this.paused = paused;
    }
  }
}
