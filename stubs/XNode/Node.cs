// Stand-in for xNode's Node: a ScriptableObject in a NodeGraph, with ports and connections read from the graph's asset file.
/* Port JSON shape (in a graph's .asset.json, each node is an embedded object in the graph's "nodes" list):
     { "$type": "Ns.MyNode", "$id": "n1", <node fields...>,
       "ports": [ { "fieldName": "exit", "direction": "Output",
                    "connections": [ { "node": {"$ref": "n2"}, "port": "enter" } ] } ] }
   - Ports of fields marked [Input]/[Output] exist even when not listed (their direction comes from the attribute);
     dynamic ports (other names) must be listed with their direction ("Input" or "Output").
   - A connection may be written on either end (or both): the other end is added when the graph links, creating the
     target port (opposite direction) if the target node does not list it. */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace XNode
{
    public abstract class Node : ScriptableObject
    {
        public enum ShowBackingValue { Never, Unconnected }
        public enum ConnectionType { Multiple }

        [AttributeUsage(AttributeTargets.Field)]
        public class InputAttribute : Attribute
        {
            public ShowBackingValue backingValue;
            public ConnectionType connectionType;
            public InputAttribute(ShowBackingValue backingValue = ShowBackingValue.Unconnected, ConnectionType connectionType = ConnectionType.Multiple)
            { this.backingValue = backingValue; this.connectionType = connectionType; }
        }

        [AttributeUsage(AttributeTargets.Field)]
        public class OutputAttribute : Attribute
        {
            public ShowBackingValue backingValue;
            public ConnectionType connectionType;
            public OutputAttribute(ShowBackingValue backingValue = ShowBackingValue.Never, ConnectionType connectionType = ConnectionType.Multiple)
            { this.backingValue = backingValue; this.connectionType = connectionType; }
        }

        public NodeGraph graph;
        [SerializeField] internal List<NodePort> ports = new List<NodePort>();
        [NonSerialized] bool portsBuilt;

        void OnEnable() => Init();
        protected virtual void Init() { }

        public virtual object GetValue(NodePort port) => null;
        public virtual void OnCreateConnection(NodePort from, NodePort to) { }

        // Static ports from the [Input]/[Output] fields, and each listed port bound to this node.
        internal void BuildPorts()
        {
            if (portsBuilt) return;
            portsBuilt = true;
            ports.RemoveAll(p => p == null);
            foreach (var p in ports) p.node = this;
            for (var t = GetType(); t != null && t != typeof(Node); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool input = f.IsDefined(typeof(InputAttribute), true);
                    if (!input && !f.IsDefined(typeof(OutputAttribute), true)) continue;
                    var dir = input ? NodePort.IO.Input : NodePort.IO.Output;
                    var p = ports.Find(x => x.fieldName == f.Name);
                    if (p != null) p.direction = dir;
                    else ports.Add(new NodePort(f.Name, dir, this));
                }
        }

        List<NodePort> Ready()
        {
            if (graph != null) graph.Link();
            BuildPorts();
            return ports;
        }

        public IEnumerable<NodePort> Ports => Ready().ToArray();
        public IEnumerable<NodePort> Inputs => Ready().FindAll(p => p.IsInput);
        public IEnumerable<NodePort> Outputs => Ready().FindAll(p => p.IsOutput);
        public NodePort GetPort(string fieldName) => Ready().Find(p => p.fieldName == fieldName);
        public NodePort GetInputPort(string fieldName) { var p = GetPort(fieldName); return p != null && p.IsInput ? p : null; }
        public NodePort GetOutputPort(string fieldName) { var p = GetPort(fieldName); return p != null && p.IsOutput ? p : null; }

        public T GetInputValue<T>(string fieldName, T fallback = default)
        {
            var p = GetInputPort(fieldName);
            return p != null && p.IsConnected ? p.GetInputValue<T>() : fallback;
        }

        internal NodePort PortOrAdd(string fieldName, NodePort.IO dir)
        {
            BuildPorts();
            var p = ports.Find(x => x.fieldName == fieldName);
            if (p == null) ports.Add(p = new NodePort(fieldName, dir, this));
            return p;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateNodeMenuAttribute : Attribute
    {
        public string menuName;
        public CreateNodeMenuAttribute(string menuName) => this.menuName = menuName;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class NodeTintAttribute : Attribute
    {
        public string hex;
        public NodeTintAttribute(string hex) => this.hex = hex;
    }
}
