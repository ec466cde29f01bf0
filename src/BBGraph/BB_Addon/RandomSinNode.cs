/*
 * Story graph node that stages an ordinary random confession inside a story. When triggered
 * outside prewarm, it takes the next sin from the story character's own dealer and falls back to
 * the global sin deck. It wraps the sin in a RandomSituation and raises a ConfessionViewEvent. The
 * player's decision is resolved on that situation, and the node then exits.
 */
using SOLDANO;
using LORNEREX;
using LORNEREX.Nodes;
using GARROTIX;
using System;
using UnityEngine;
using XNode;
using System.Collections.Generic;

namespace ContentNodes {
    public class RandomSinNode : INode, IDecisionNode {

        [Input(ShowBackingValue.Unconnected, ConnectionType.Multiple)]
        public Link enter;

        [Output(ShowBackingValue.Never, ConnectionType.Multiple)]
        public Link exit;

        protected override void Init() {
            base.Init();
            name = "Random Sin";
        }

        public RandomSituation situation { get; protected set; }

        public override void Trigger(bool prewarm) {
            graph.current = this;

            // A prewarm trigger only marks this node as current and builds no situation.
            if (!prewarm) {
                Game game = Game.Get();

                StoryPerson person = graph.parentStory.character;
                ISin deed = person.GetSin();

                if (deed == null) {
                    deed = game.decks.sins.GetNextSin(person);
                    // Only a Sin or SinGroup from the deck is accepted. Anything else, including
                    // null, goes straight to the exit.
                    if (!(deed is Sin) && !(deed is SinGroup)) {
                        Debug.LogWarning("[RandomSinNode] Cannot fetch a random sin.");
                        Propagate(GetOutputPort("exit"), false);
                        return;
                    }
                }

                // Passing true keeps resolution away from the situation handler, so this graph
                // decides what follows.
                RandomSituation situation = new RandomSituation(true);
                situation.Initialize(game, person, deed);
                this.situation = situation;

                ConfessionViewEvent cEvent = new ConfessionViewEvent(this, person);
                graph.context.OnEvent(cEvent);
            }
        }

        public void OnDecision(bool right) {
            situation.OnPlayerDecision(right);

            Propagate(GetOutputPort("exit"), false);
        }

        public List<int> GetMods(bool forgive) {
            List<int> mods = new List<int>();

            Sin sin = situation.GetSin();
            if (sin != null) {
                // Reads the first seven modifier entries. With no sin the list comes back empty.
                for (int i = 0; i < 7; i++) {
                    if (forgive) {
                        mods.Add(sin.data.modifiers[i].onForgive);
                    } else {
                        mods.Add(sin.data.modifiers[i].onPunish);
                    }
                }
            }

            return mods;
        }

        public override void Reset() {
            base.Reset();
            situation = null;
        }
    }
}
