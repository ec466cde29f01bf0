/*
 * Quest step that moves through the states Undiscovered, Discovered, Completed and Claimed.
 * Triggering it marks it current and discovers it, or passes straight on if it was already
 * claimed. Claiming it from Completed runs the linked IQuestTrigger actions, unless cheatMode is
 * set, and then advances along exit. Requirement ports link to IQuestRequirement nodes, whose
 * checks AreRequirementsMet combines, and the quest can itself serve as a requirement. The JSON
 * form adds only the state.
 */
using System.Collections.Generic;
using LORNEREX;
using LORNEREX.Nodes;
using SimpleJSON;
using UnityEngine;
using XNode;

namespace QuestNodes
{
    [System.Serializable]
    public class QuestNode : IQuestRequirement
    {
        [System.Serializable]
        public class LOutput
        {
            public string portName;
        }
        /// <summary>
        /// These numeric values are what ToJSON and FromJSON store, so changing them alters how
        /// saved data is read.
        /// </summary>
        public enum State
        {
            Undiscovered = 0,
            Discovered = 1,
            Completed = 2,
            Claimed = 3
        }

        [Input] public Link enter;
        public string title;
        public string description;
        public string questCompleted;
        [Output] public Link exit;

        public State state = State.Undiscovered;
        /// <summary>
        /// When set, claiming skips TriggerActions but still advances along exit.
        /// </summary>
        [HideInInspector] public bool cheatMode = false;

        /// <summary>
        /// Each entry names an output port whose first connection is read. Requirements expect
        /// IQuestRequirement nodes and triggers expect IQuestTrigger nodes.
        /// </summary>
        public List<LOutput> requirements = new List<LOutput>();
        public List<LOutput> triggers = new List<LOutput>();


        protected override void Init()
        {
            base.Init();
            name = "Quest";
        }


        public void SetState(State newState)
        {
            if (state == newState)
            {
                // Do nothing
                return;
            }

            // Only single forward steps are accepted, from Undiscovered through Discovered and
            // Completed to Claimed. Discovered straight to Claimed, for example, falls through to
            // the warning.
            if (state == State.Undiscovered && newState == State.Discovered)
            {
                state = newState;
            }
            else if (state == State.Discovered && newState == State.Completed)
            {
                state = newState;
            }
            else if (state == State.Completed && newState == State.Claimed)
            {
                if (!cheatMode)
                {
                    TriggerActions();
                }
                // The state becomes Claimed only after Advance returns.
                Advance();
                state = newState;
            }
            // Truncated state change: advance without triggering the actions again.
            else if (state == State.Claimed && newState == State.Completed)
            {
                // The state stays Claimed here.
                Advance();
            }
            // Unhandled transition; print error
            else
            {
                Debug.LogWarning("[QuestNode] Unhandled " + state + " to " + newState + " transition.");
            }
        }


        public override void Trigger(bool prewarm)
        {
            graph.current = this;

            // A Discovered or Completed quest stays as it is, so the graph waits on it until
            // SetState is called.
            if (state == State.Undiscovered)
            {
                SetState(State.Discovered);
            }
            else if (state == State.Claimed)
            {
                Advance();
            } // Else do nothing

        }


        public bool AreRequirementsMet()
        {
            for (int i=0; i<requirements.Count; ++i)
            {
                NodePort port = GetOutputPort(requirements[i].portName);
                // Only the port's first connection is checked.
                Node n = port.GetConnection(0).node;
                if (!(n is IQuestRequirement))
                {
                    Debug.LogWarning("[QuestNode] Non-IQuestRequirement node linked to Quest requirements.");
                    // A linked node that is not a requirement is skipped, so it does not block the
                    // quest.
                    continue;
                }
                IQuestRequirement req = n as IQuestRequirement;
                if (!req.IsFulfilled())
                {
                    return false;
                }
            }
            // Also returns true when the requirements list is empty.
            return true;
        }


        /// <summary>
        /// 
        /// Executes the actions specified by all the outputs in the "Quest triggers" port.
        /// 
        /// </summary>
        public void TriggerActions()
        {
            for (int i=0; i<triggers.Count; ++i)
            {
                NodePort port = GetOutputPort(triggers[i].portName);
                Node n = port.GetConnection(0).node;
                if (!(n is IQuestTrigger))
                {
                    Debug.LogWarning("[QuestNode] Non-IQuestTrigger node linked to Quest triggers.");
                    continue;
                }
                IQuestTrigger trigger = n as IQuestTrigger;
                // Actions run in the order of the triggers list.
                trigger.Trigger(prewarm: false);
            }
        }


        /// <summary>
        /// 
        /// Advances the current node of the graph to the next node through the "exit" port.
        /// 
        /// </summary>
        public void Advance()
        {
            Propagate(GetOutputPort("exit"), prewarm: false);
        }


        public IQuestRequirement GetRequirement(int idx)
        {
            try
            {
                // An out-of-range index or a failed lookup is caught and gives null, and so does a
                // linked node that is not a requirement.
                NodePort port = GetOutputPort(requirements[idx].portName);
                Node n = port.GetConnection(0).node;
                return n as IQuestRequirement;
            }
            catch (System.Exception)
            {
                return null;
            }
        }


        public override void Reset()
        {
            base.Reset();
            // Returns the quest to Undiscovered, so the next Trigger discovers it again.
            state = State.Undiscovered;
        }


        #region IQuestRequirement

        /// <summary>
        /// The quest's own state is not consulted, only its linked requirements.
        /// </summary>
        public override bool IsFulfilled()
        {
            // This Quest itself can be a requirement (for sub-quests for example)
            return AreRequirementsMet();
        }


        public override string GetDescription()
        {
            return description;
        }

        #endregion


        #region IJSONObject

        public override JSONNode ToJSON()
        {
            JSONNode n = base.ToJSON();
            // The state is stored as its integer value next to the base fields.
            n["state"].AsInt = (int)state;
            return n;
        }


        public override void FromJSON(JSONNode root)
        {
            base.FromJSON(root);
            // The state is assigned directly, bypassing SetState, so loading runs no actions and
            // does not advance.
            state = (State)root["state"].AsInt;
        }

        #endregion


    }
}
