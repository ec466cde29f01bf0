/*
 * The host a graph runs in: it adds constants and wildcards when the graph binds, and it receives
 * the graph's events and log messages.
 */
using UnityEngine;

namespace LORNEREX
{
    public interface IBBContext
    {
        MonoBehaviour GetRunner();
        void AttachConstants(EvalEngine engine);
        void AttachWildcards(TextPreprocessor preprocessor);
        bool OnEvent(IBBEvent bbEvent);
        void OnLog(string message);
    }

    public interface IBBEvent
    {
    }

    public class FlowEndEvent : IBBEvent
    {
    }
}
