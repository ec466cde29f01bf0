/*
 * Drives a test harness that plays either a scripted special person or a story through the graph
 * runtime and mirrors its variables into TestView. Each Run method resets the data, binds this
 * runner as context and starts play. After that the runtime can call back through AttachConstants,
 * AttachWildcards and OnEvent. Player choices arrive through OnDecisionTaken, which forwards to
 * the special person if one is set and otherwise to the story. A FlowEndEvent clears the active
 * item, hides the content and offers a replay.
 */
using LORNEREX;
using UnityEngine;

public class TestRunner : MonoBehaviour, IBBContext
{
    /// <summary>
    /// firstRun and coins feed the FirstRun (1 or 0) and Coins evaluator constants, and fatherName
    /// feeds the fatherName text wildcard.
    /// </summary>
    public bool firstRun;
    public int coins = 25;
    public string fatherName = "Augustus";

    public TestView view;

    private ScriptedPerson special;
    private GARROTIX.StoryCard story;

    public void RunSpecial(GARROTIX.CardGraph specialData)
    {
        specialData.Reset();

        this.special = ScriptedPerson.FromData(specialData);
        this.special.Initialize(this);
        this.special.graph.Bind(this);
        this.special.Play();

        this.view.ShowVariables(this.special.graph.evaluator);
    }

    private void OnScriptedPersonDone()
    {
        this.special = null;
        this.view.contentParent.SetActive(false);
        this.view.SetNotPlayingEnabledStatus(true, "Try to play again?");
        this.view.ShowVariables(null);
    }

    public void RunStory(Story storyData)
    {
        storyData.Reset(false);

        this.story = new GARROTIX.StoryCard();
        this.story.Initialize(this, storyData);
        this.story.data.Bind(this);
        // The counter is raised before Begin and Play, so constants attached after this point see
        // the incremented count.
        this.story.timesPlayed++;
        this.story.data.Begin();
        this.story.Play();

        this.view.ShowVariables(this.story.data.evaluator);
    }

    private void OnStoryFinished()
    {
        // OnFlowEnded runs on the story data before the card reference is dropped.
        this.story.data.OnFlowEnded();
        this.story = null;
        this.view.contentParent.SetActive(false);
        this.view.SetNotPlayingEnabledStatus(true, "Try to play again?");
        this.view.ShowVariables(null);
    }

    public void OnDecisionTaken(bool right)
    {
        EvalEngine engine = null;
        if (this.special != null)
        {
            // The special field is checked again after the call because a FlowEndEvent handled
            // during it would have nulled it through OnScriptedPersonDone; a null engine clears
            // the variable display.
            this.special.OnPlayerDecision(right);

            if (this.special != null && this.special.graph != null)
                engine = this.special.graph.evaluator;
        }
        else
        {
            this.story.OnPlayerDecision(right);

            if (this.story != null && this.story.data != null)
                engine = this.story.data.evaluator;
        }

        this.view.ShowVariables(engine);
    }

    public void AttachConstants(EvalEngine engine)
    {
        engine.SetConstant("Coins", this.coins);
        engine.SetConstant("FirstRun", this.firstRun ? 1 : 0);

        // timesPlayed is set only while a story is active, so a special run sees just Coins and
        // FirstRun.
        if (this.story != null)
        {
            engine.SetConstant("timesPlayed", this.story.timesPlayed);
        }
    }

    public void AttachWildcards(TextPreprocessor preprocessor)
    {
        preprocessor.wildcards["fatherName"] = this.fatherName;
        preprocessor.wildcards["lastDeathReason"] = "Unknown reason of death for your predecessor.";
        preprocessor.wildcards["currentMission"] = "You have no immediate goal... just try to be nice.";
    }

    public MonoBehaviour GetRunner()
    {
        return this;
    }

    public bool OnEvent(IBBEvent bbEvent)
    {
        if (bbEvent is ContentNodes.CardNodeEvent)
        {
            this.OnLog("Decision taken");
            return true;
        }

        if (bbEvent is ScriptNodes.GameEventEvent)
        {
            ScriptNodes.GameEventEvent eventEvent = bbEvent as ScriptNodes.GameEventEvent;
            this.OnLog(eventEvent.interrupt.ToString());

            // The game event's callback is invoked immediately here rather than deferred.
            if(eventEvent.callback != null)
                eventEvent.callback();

            return true;
        }

        if (bbEvent is FlowNodes.PromiseEvent)
        {
            FlowNodes.PromiseEvent promiseEvent = bbEvent as FlowNodes.PromiseEvent;
            this.OnLog(promiseEvent.ToString());
            return true;
        }

        if (bbEvent is ContentNodes.SubscriptionEvent)
        {
            ContentNodes.SubscriptionEvent subEvent = bbEvent as ContentNodes.SubscriptionEvent;
            this.OnLog("Subscription added: " + subEvent.subscription.name);
            return true;
        }

        if (bbEvent is ScriptNodes.TimeEvent)
        {
            ScriptNodes.TimeEvent timeEvent = bbEvent as ScriptNodes.TimeEvent;
            this.OnLog("TimeEvent: Paused=" + timeEvent.paused);
            return true;
        }

        if (bbEvent is ScriptNodes.StringEvent)
        {
            ScriptNodes.StringEvent stringEvent = bbEvent as ScriptNodes.StringEvent;
            this.OnLog("StringEvent: " + stringEvent.eventID);
            return true;
        }

        // Looks up the next speaker by the node's character index in its parent story, shows them
        // on the card, then tells the node the switch happened.
        if (bbEvent is ContentNodes.ImpersonateEvent)
        {
            ContentNodes.ImpersonateEvent impEvent = bbEvent as ContentNodes.ImpersonateEvent;
            ContentNodes.ImpersonateNode node = impEvent.node;
            Story bbStory = node.graph.parentStory;
            IPerson nextCharacter = bbStory.characters[node.characterIdx].person;
            this.view.card.SetPerson(nextCharacter);
            node.OnCharacterSwitched();
            return true;
        }

        // The speaker is the special person when one is running, otherwise the story's character.
        if (bbEvent is ConfessionViewEvent)
        {
            ConfessionViewEvent viewEvent = bbEvent as ConfessionViewEvent;
            IPerson speaker = null;
            if (this.special != null)
                speaker = this.special;
            else
                speaker = this.story.character;

            this.view.card.Populate(speaker, viewEvent.cardNode);
            return true;
        }

        if (bbEvent is FlowEndEvent)
        {
            if (this.special != null)
            {
                this.OnScriptedPersonDone();
            }
            else
            {
                this.OnStoryFinished();
            }

            return true;
        }

        // Unrecognized events return false, leaving them unhandled for the caller.
        return false;
    }

    public void OnLog(string message)
    {
        this.view.DoLog(message);
    }
}
