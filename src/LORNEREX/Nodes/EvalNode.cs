/*
 * An abstract INode with no members of its own.
 */
namespace LORNEREX
{
    public abstract class EvalNode : Nodes.INode
    {
    }
}
