// Stand-in for xNode's NodePort: a node's named input or output, with its connections to other nodes' ports.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace XNode
{
    [Serializable]
    public class NodePort
    {
        public enum IO { Input, Output }

        [Serializable]
        internal class Edge
        {
            public Node node;
            public string port;
        }

        public string fieldName;
        public IO direction;
        [SerializeField] internal List<Edge> connections = new List<Edge>();
        [field: NonSerialized] public Node node { get; internal set; }

        NodePort() { }
        internal NodePort(string fieldName, IO direction, Node node) { this.fieldName = fieldName; this.direction = direction; this.node = node; }

        public bool IsInput => direction == IO.Input;
        public bool IsOutput => direction == IO.Output;
        public int ConnectionCount => GetConnections().Count;
        public bool IsConnected => ConnectionCount > 0;
        public NodePort Connection { get { var c = GetConnections(); return c.Count > 0 ? c[0] : null; } }

        public NodePort GetConnection(int i) { var c = GetConnections(); return i >= 0 && i < c.Count ? c[i] : null; }

        public List<NodePort> GetConnections()
        {
            var list = new List<NodePort>();
            if (node != null && node.graph != null) node.graph.Link();
            foreach (var l in connections)
            {
                var p = l.node != null ? l.node.GetPort(l.port) : null;
                if (p != null) list.Add(p);
            }
            return list;
        }

        public object GetOutputValue() => IsOutput && node != null ? node.GetValue(this) : null;
        public object GetInputValue() => Connection?.GetOutputValue();
        public T GetInputValue<T>() => GetInputValue() is T t ? t : default;

        public void Connect(NodePort port)
        {
            // There is no check against joining two inputs or two outputs here, unlike xNode,
            // which refuses such a connection.
            if (port == null || port == this || IsConnectedTo(port)) return;
            Attach(port);
            port.Attach(this);
            var (from, to) = IsOutput ? (this, port) : (port, this);
            node?.OnCreateConnection(from, to);
            port.node?.OnCreateConnection(from, to);
        }

        public void Disconnect(NodePort port)
        {
            if (port == null) return;
            // No removal callback runs here, unlike xNode, which notifies both nodes through
            // OnRemoveConnection.
            connections.RemoveAll(l => l.node == port.node && l.port == port.fieldName);
            port.connections.RemoveAll(l => l.node == node && l.port == fieldName);
        }

        public bool IsConnectedTo(NodePort port) => connections.Exists(l => l.node == port.node && l.port == port.fieldName);
        internal void Attach(NodePort port) { if (!IsConnectedTo(port)) connections.Add(new Edge { node = port.node, port = port.fieldName }); }
    }
}
