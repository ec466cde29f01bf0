/*
 * Carries a recurring transaction that the handler adds to the purse as a subscription.
 */
using LORNEREX;

namespace ContentNodes {
  public class SubscriptionEvent: IBBEvent {
    public GARROTIX.RecurrentTransaction subscription { get; protected set; }

    public SubscriptionEvent(GARROTIX.RecurrentTransaction subscription) {
      this.subscription = subscription;
    }
  }
}
