/*
 * Requests a confession card view from either a card node or a random-sin node; the other stays
 * null, which is how the handler tells the two apart.
 */
using ContentNodes;

public class ConfessionViewEvent: LORNEREX.IBBEvent {
  public CardNode cardNode { get; protected set; }
  public RandomSinNode sinNode { get; protected set; }
  public IPerson person { get; protected set; }

  public ConfessionViewEvent(CardNode cardNode, IPerson person) {
    this.cardNode = cardNode;
    this.sinNode = null;
    this.person = person;
  }

  public ConfessionViewEvent(RandomSinNode sinNode, IPerson person) {
    this.cardNode = null;
    this.sinNode = sinNode;
    this.person = person;
  }
}
