/*
 * Event that hands a callback card node to the custom handler.
 */
using ContentNodes;

public class CallbackCardEvent: LORNEREX.IBBEvent {
  public CallbackCardNode node { get; protected set; }

  public CallbackCardEvent(CallbackCardNode node) {
    this.node = node;
  }
}
