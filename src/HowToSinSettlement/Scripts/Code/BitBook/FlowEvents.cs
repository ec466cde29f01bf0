/*
 * Wraps a promise that the handler adds to the situations' promises.
 */
using LORNEREX;

namespace FlowNodes {
  public class PromiseEvent: IBBEvent {
    public GARROTIX.IPromise promise;

    public PromiseEvent(GARROTIX.IPromise promise) {
      this.promise = promise;
    }
  }
}
