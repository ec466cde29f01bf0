/*
 * Serializable data for one loop interrupt: the event type, its id, and whether it triggers an
 * ending with which ending id. GameEventNode and ConfessionChallenge fill it in.
 */
using System;
using SimpleJSON;
using UnityEngine.Events;

namespace GARROTIX
{
    [Serializable]
    public class GameEventInterrupt : ILoopInterrupt
    {
        public ScriptNodes.GameEventNode.Type type;
        public string id;
        public bool triggersEnding;
        public string endingId;

        public GameEventInterrupt()
        {
        }
    }
}
