/*
 * Carries a card's modifiers and a receipt label. The handler reads eight modifiers, and the last
 * one is a money amount.
 */
using System.Collections.Generic;

namespace ContentNodes {
  public class CardNodeEvent: LORNEREX.IBBEvent {
    public List<int> modifiers { get; protected set; }
    public string receipt { get; protected set; }

    public CardNodeEvent(List<int> mods, string receipt) {
      modifiers = mods;
      this.receipt = receipt;
    }
  }
}
