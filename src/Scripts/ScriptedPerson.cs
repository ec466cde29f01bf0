/*
 * A person driven by a CardGraph, which supplies the person data, an optional portrait and voice,
 * and the flow of the encounter. Begin binds the graph to the context and starts it, Play triggers
 * the current node, and player decisions advance the graph. The static factory picks a subclass
 * for three known ids and the base class for any other id.
 */
using System;
using GARROTIXSpecialCards;
using LORNEREX;
using GARROTIX;
using SimpleJSON;
using UnityEngine;

public class ScriptedPerson : IPerson
{
	public bool hideProfessionTag;
	
	public CardGraph graph { get; protected set; }
	
	/// <summary>
	/// Person data must be initialized before graph.Initialize. Reset runs last, so each person
	/// starts with a fresh evaluator whose "stage" variable is 0 and a preprocessor built on it.
	/// </summary>
	public void Initialize(IBBContext context, CardGraph graph)
	{
		this.graph = graph;

		PersonData data = graph.character;
		Initialize(context);
		InitializeData(data);
		
		this.graph.Initialize();
		
		Reset();
	}

	public Coroutine postPersonTask { get; protected set; }

	public override Sprite GetPortrait()
	{
		if (graph.charPortrait != null)
			return graph.charPortrait;

		return base.GetPortrait();
	}

	/// <summary>
	/// A null sin asks for the graph's special clip; otherwise the clip is chosen by the sin's
	/// deadly sin and extreme flag. If the graph has no voice or no clip is found, the base voice
	/// is used.
	/// </summary>
	public override AudioClip GetVoice(Sin sin, bool fallbackSpecial)
	{
		AudioClip clip = null;
		if (graph.voice != null)
		{
			if (sin == null)
				clip = graph.voice.special;
			else
				clip = graph.voice.GetSound(sin.data.deadlySin, sin.data.extreme, fallbackSpecial);
		}
		
		if (clip != null)
			return clip;
		
		return base.GetVoice(sin, fallbackSpecial);
	}

	public virtual void Reset()
	{
		if (graph != null)
		{
			graph.evaluator = new EvalEngine();
			graph.evaluator.SetVariable("stage", 0);
			graph.preprocessor = new TextPreprocessor(graph.evaluator);
		}
		else
		{
			Debug.LogWarning("[ScriptedPerson] No graph bound.");
		}
	}
	
	public virtual void Begin()
	{
		if (graph != null)
		{
			graph.Bind(context);
			graph.Begin();
		}
	}
	
	public virtual void Play()
	{
		graph.current.Trigger(false);
	}
	
	public virtual void OnPlayerDecision(bool forgiven)
	{
		if (graph != null)
			graph.Advance(forgiven);
		else
			Debug.LogWarning("[ScriptedPerson] No graph set. What to do with decision?");
	}

	public virtual bool OnEvent(string eventID)
	{
		return false;
	}
	
	/// <summary>
	/// Builds a Scripted situation reference from the graph's name, deck and initial weight.
	/// </summary>
	public SituationID AsSituationRef()
	{
		SituationID id = new SituationID();
		id.type = ISituation.Type.Scripted;
		id.id = graph.name;
		id.deckID = graph.deck;
		id.baseWeight = graph.initialWeight;

		return id;
	}

	public virtual void HandleAchievableStatus()
	{
	
	}
	
	#region SAVE/LOAD
	
	/// <summary>
	/// Only the graph state is saved, under "graph". ParseJSON later reads specialID from this node
	/// to find the CardGraph.
	/// </summary>
	public override JSONNode ToJSON()
	{
		JSONNode root = new JSONClass();
		root["type"] = "specialPerson";
		root["graph"] = graph.ToJSON();

		return root;
	}

	/// <summary>
	/// Without a bound graph, the saved state is ignored.
	/// </summary>
	public override void FromJSON (JSONNode root)
	{
		if (graph != null)
		{
			graph.FromJSON(root["graph"]);
		}
	}
	
	#endregion

	
	#region FACTORY
	
	/// <summary>
	/// This path does not call Initialize(context) or Reset. It only binds the graph, initializes
	/// it and fills the person data.
	/// </summary>
	public static ScriptedPerson FromData(CardGraph data)
	{
		ScriptedPerson p = FromID(data.name);
		p.graph = data;
		p.graph.Initialize();
		p.InitializeData(data.character);
		return p;
	}

	/// <summary>
	/// The person is fully initialized with a fresh evaluator first, then FromJSON restores the
	/// saved graph state on top. A missing CardGraph throws.
	/// </summary>
	public static ScriptedPerson ParseJSON(JSONNode root, Game game)
	{
		string id = root["graph"]["specialID"];
		
		ScriptedPerson p = FromID(id);
		
		CardGraph graph = game.decks.GetScriptedPersonById(id);
		if (graph == null)
			throw new Exception("[ScriptedPerson] Cannot find CardGraph for: " + id);
		
		if (graph != null)
		{
			p.Initialize(game, graph);
			p.FromJSON(root);
		}
		
		return p;
	}

	public static ScriptedPerson ParseID(Game game, string id)
	{
		ScriptedPerson p = FromID(id);
		if (p == null)
		{
			Debug.LogWarning("[ScriptedPerson] Unhandled id: " + id);
			return null;
		}
		
		CardGraph graph = game.decks.GetScriptedPersonById(id);
		if (graph == null)
			throw new Exception("[ScriptedPerson] Cannot find CardGraph for: " + id);
		
		p.Initialize(game, graph);
		
		return p;
	}
	
	/// <summary>
	/// Ids are compared exactly. Instances come from CreateInstance, and unknown ids get a plain
	/// ScriptedPerson.
	/// </summary>
	static ScriptedPerson FromID(string id)
	{
		ScriptedPerson p = null;

		if (id == "Killer")
			p = CreateInstance<Killer>();
		else if (id == "travellingCircus")
			p = CreateInstance<TheJester>();
		else if (id == "Town Crier")
			p = CreateInstance<VillageEmergency>();
		else
			p = CreateInstance<ScriptedPerson>();
		
		return p;
	}
	
	#endregion
}
