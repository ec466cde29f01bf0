// Stand-in for xNode's NodeGraph: a ScriptableObject holding its nodes; linking binds nodes, ports and both ends of each connection.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace XNode
{
    public abstract class NodeGraph : ScriptableObject
    {
        public List<Node> nodes = new List<Node>();
        [NonSerialized] int linkedCount = -1;

        void Awake() => Link();

        internal void Link()
        {
            nodes.RemoveAll(n => n == null);
            if (linkedCount == nodes.Count) return;
            linkedCount = nodes.Count;
            foreach (var n in nodes) { n.graph = this; n.BuildPorts(); }
            foreach (var n in nodes)
                foreach (var p in n.ports.ToArray())
                    foreach (var l in p.connections.ToArray())
                        l.node?.PortOrAdd(l.port, p.IsInput ? NodePort.IO.Output : NodePort.IO.Input).Attach(p);
        }
    }
}
