/*
 * Plays a scripted person's node graph as a confession situation, and its result is always
 * SpecialEvent. Play restarts the graph at its root and routes card decisions and custom events to
 * the person. EndFlow holds back the caller's continuation until the person's post-person task has
 * cleared. A saved reference is resolved back to a ScriptedPerson by graph deck and graph name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using SOLDANO;
using LORNEREX;
using ContentNodes;

namespace GARROTIX {
    public class ScriptedSituation : ISituation {

        public ScriptedSituation() : base(Type.Scripted) {
            result = Result.SpecialEvent;
        }

        public ScriptedPerson person { get; protected set; }

        public void Initialize(Game game, ScriptedPerson person) {
            this.game = game;
            this.person = person;
        }

        public override string GetID() {
            if (person != null) {
                return person.graph.name;
            }

            return null;
        }

        public override void Play() {
            game.confessionary.card.SetCallback(OnPlayerDecision);
            // Resetting current to root makes each play start from the top of the graph, whatever
            // node an earlier play stopped on.
            person.graph.current = person.graph.root;
            person.Begin();
            person.Play();
        }

        public override IPerson GetPerson() {
            return person;
        }

        public bool HandleCustomEvent(string eventID) {
            return person.OnEvent(eventID);
        }

        public override void OnPlayerDecision(bool right) {
            person.OnPlayerDecision(right);
        }

        public void EndFlow(UnityAction callback) {
            // With a pending postPersonTask, the callback runs later from a coroutine on the graph
            // context's runner. Otherwise it runs at once, and a null callback is allowed.
            if (person.postPersonTask != null) {
                MonoBehaviour runner = person.graph.context.GetRunner();
                runner.StartCoroutine(WaitForTask(callback));
            } else {
                if (callback != null) {
                    callback();
                }
            }
        }

        IEnumerator WaitForTask(UnityAction callback) {
            // Polls once per frame, and the callback fires only after the task reference becomes
            // null.
            while (person.postPersonTask != null) {
                yield return null;
            }

            if (callback != null) {
                callback();
            }
        }

        public override SituationID AsSituationID() {
            return person.AsSituationRef();
        }

        public override void FromSituationID(SituationID sRef) {
            GameDecks decks = game.decks;
            ScriptedPerson target = decks.scriptedPeople.Find(
                x => x.graph.deck == sRef.deckID && x.graph.name == sRef.id);
            if (target != null) {
                Initialize(game, target);
            } else {
                // A missing person throws instead of falling back to another situation.
                throw new Exception("[SituationDealer] Cannot find ScriptedPerson: " + sRef.id);
            }
        }

        public override AudioClip GetMumble() {
            return person.GetVoice(null, true);
        }
    }

}
