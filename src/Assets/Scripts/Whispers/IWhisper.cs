/*
 * Whispers form one flat list built from two sources: the situation buffer's queued situations
 * first, then the challenge preemptions. Preempt takes an index into that combined list and maps
 * it back. It either removes the situation or, past the buffer's length, removes the preemption,
 * binds its story and notifies it.
 */
using System.Collections.Generic;

namespace GARROTIX
{    
	public abstract class IWhisper 
	{
        public static List<IWhisper> FetchWhispers(Game game)
        {
            var whispers = new List<IWhisper>();            
            whispers.AddRange(game.situations.situationBuffer.GetAsWhispers());
            whispers.AddRange(game.challenges.preemptions.ToArray());
            return whispers;
        }

        public abstract string GetMessage();

        public static void Preempt(Game game, int idx)
        {
            // map ids on both - dirty!
            if(idx < game.situations.situationBuffer.queue.Count)
            {
                game.situations.situationBuffer.queue.RemoveAt(idx);
            }
            else
            {
                // Example: with 3 buffered situations, index 4 removes preemption 1. The index
                // must come from a list built on the same state, or the mapping shifts.
                idx -= game.situations.situationBuffer.queue.Count;
                var peChal = game.challenges.preemptions[idx];
                game.challenges.preemptions.RemoveAt(idx);
                peChal.node.graph.parentStory.Bind(game);
                peChal.OnWhisperPreempted();
            }
        }
    }

    public class RandomWhisper : IWhisper
    {
        private string message;
        public RandomWhisper(RandomSituation situation)
        {
            this.message = situation.GetTavernWhisper();
        }

        public override string GetMessage()
        {
            return message;
        }
    }

    public class UnhandledWhisper : IWhisper
    {
        public override string GetMessage()
        {
            return null;
        }
    }
}
