/*
 * Event that carries the ImpersonateNode asking the context for a character switch.
 */
using LORNEREX;
using UnityEngine;

namespace ContentNodes
{
    public class ImpersonateEvent : IBBEvent
    {
        public ImpersonateEvent(ImpersonateNode node)
        {
            this.node = node;
        }

        public ImpersonateNode node { get; protected set; }

    }
}
