/*
 * Schedules the Chloroform salesman story to return through a NoPotion promise. If that situation
 * already waits in the bucket, it is taken out and reused, so it is not queued twice. Otherwise a
 * new story reference is built with the Resupply payload and base weight 100. The promise carries
 * it with promised weight 10.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using SOLDANO;

namespace GARROTIX {
    public static class MagicPotionResupply {

        public static void Schedule(Game game) {
            var bucket = game.situations.bucket;
            var promises = game.situations.promises;

            var salesmanItemRef = bucket.Get(item => item.deckID == "Chloroform" && item.id == "Salesman");
            if (salesmanItemRef != null) {
                bucket.Remove(salesmanItemRef);
            } else {
                salesmanItemRef = new GARROTIX.SituationID {
                    type = GARROTIX.ISituation.Type.Story,
                    deckID = "Chloroform",
                    id = "Salesman",
                    payload = "Resupply",
                    baseWeight = 100
                };
            }

            var resupplyPromise = IPromise.Spawn(IPromise.Type.NoPotion) as NoPotionPromise;
            resupplyPromise.situation = salesmanItemRef;
            resupplyPromise.promisedWeight = 10;

            promises.AddPromise(resupplyPromise);
        }
    }
}
