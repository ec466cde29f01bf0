/*
 * Drives the on-screen confession card. Show sets the background colour and faction texture from
 * the active situation, fills in the name and profession header and the deed text, then plays the
 * Show animation. After the show ends, the card waits for input. The swipe handlers OnPunishZone
 * and OnForgiveZone then light the left or right answer and push that choice's sin-category
 * changes onto the shared top-panel thumbs. Reset clears answers, markers, tweens and the active
 * node; Awake runs it once after recording the deed area's base height, which SetContent later
 * uses to shrink long text.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using GARROTIX;

public class ConfessionCardView : MonoBehaviour
{
	public ConfessionCard card;
	public Animator animator;

	[Space(10)]
	public RawImage background;
	public Color tutorialColor;
	public Color regularColor;
	public Color storyColor;
	public Color specialEventColor;

	[Space(10)]
	public RawImage decoration;
	public Texture2D neutralFaction;
	public Texture2D spadesFaction;
	public Texture2D heartsFaction;
	public Texture2D clubsFaction;
	public Texture2D diamondsFaction;

	[Space(10)]
	public Text personName;
	public Text personProfession;
	public RectTransform deedParent;
	public PriestAnswersView answerView;
	[Space(10)]
	public GameObject ParagraphPrefab;
	public GameObject SpacePrefab;

	/// <summary>
	/// Looked up from the game's top panel on the first category update and kept afterwards.
	/// </summary>
	private SinCategoryView categoryView;

	public bool dragTutorial;

	/// <summary>
	/// Decision node whose GetMods supplies category changes for situations that are not generic;
	/// null after Reset.
	/// </summary>
	private ContentNodes.IDecisionNode activeNode;
	/// <summary>
	/// Height of the deed area as laid out in the scene, read in Awake before any text resizes it.
	/// </summary>
	float baseHeight;

	void Awake()
	{
		baseHeight = deedParent.sizeDelta.y;
		Reset();
	}

	public void Show(ContentNodes.CardNode node, IPerson p)
	{
		if (node == null)
		{
			Debug.LogWarning("[ConfessionCardView] Cannot show null card.");
			return;
		}
		// activeNode is assigned after the inner Show, which itself leaves activeNode as it was.
		Show(p, node.GetLine(), node.GetLeft(), node.GetRight());
		activeNode = node;
	}

	public void Show(IPerson p, string line, string leftText, string rightText)
	{
		// Any exception while reading the active situation falls back to SetCardType(null), which
		// takes the unexpected-situation branch and shows a regular neutral card.
		try
		{
			ISituation s = Game.Get().situationHandler.GetActive();
			SetCardType(s);
		}
		catch (Exception ex)
		{
			Debug.LogWarning("[ConfessionCardView] Failed to set card type." + ex.Message + "\n" + ex.StackTrace + "\nFallback to default.");
			SetCardType(null);
		}

		card.SetState(ConfessionCard.State.Showing);
		SetHeader(p);
		SetContent(line);
		answerView.BindAnswers(leftText, rightText);

		//make some noise
		Game.Get().sounds.PlayCardShowing();

		animator.enabled = true;
		// Restarts the Show state at normalized time 0 on layer 0, and Update(0) applies its first
		// pose at once instead of waiting for the animator's next tick.
		animator.Play("Show", 0, 0f);
		animator.Update(0f);
	}

	public void SetActiveCard(ContentNodes.IDecisionNode activeNode)
	{
		this.activeNode = activeNode;
	}

	public void SetAnswerColor(Color left, Color right)
	{
		answerView.SetAnswerColor(left, right);
	}

	public void OnShowFinished()
	{
		// Stops the animator so it no longer drives the card while it waits for input.
		animator.enabled = false;
		card.SetState(ConfessionCard.State.WaitingInput);

		var tut = Game.Get().tutorials;
		// The drag tutorial runs only for the card whose displayed name is exactly "Jack of
		// Spades", and only until the swipe tutorial step is marked played.
		if (personName.text == "Jack of Spades" && !tut.IsPlayed(Tutorials.Step.Swipe))
		{
			animator.enabled = true;
			dragTutorial = true;
			animator.Play("Tutorial", -1, 0f);
		}
	}

	public void Reset()
	{
		animator.enabled = false;
		dragTutorial = false;
		answerView.Initialize();
		answerView.SetLeft(false);
		answerView.SetRight(false);
		LeanTween.cancel(gameObject);
		// Zeroes the markers for both the punish side (false) and the forgive side (true).
		SetCategoryDisplay(false, false);
		SetCategoryDisplay(true, false);
		activeNode = null;
	}

	/// <summary>
	/// Punish maps to the left answer and forgive to the right one; inside true shows that side's
	/// markers, and false zeroes them.
	/// </summary>
	public void OnPunishZone(bool inside)
	{
		answerView.SetLeft(inside);
		SetCategoryDisplay(false, inside);
	}

	public void OnForgiveZone(bool inside)
	{
		answerView.SetRight(inside);
		SetCategoryDisplay(true, inside);
	}

	private void SetCategoryDisplay(bool forgive, bool display)
	{
		if (categoryView == null)
		{
			categoryView = Game.Get().topPanel.sinCategories;
		}

		// Builds one value per category thumb. For example, with three thumbs and a deed whose
		// onForgive values are 2, -1, 0, a forgive preview gives markers 2, -1, 0, while hiding
		// gives 0, 0, 0.
		List<int> mods = null;
		if (display)
		{
			mods = new List<int>();
			ISituation sit = Game.Get().situationHandler.GetActive();

			// Random, challenge and character situations read modifiers from their sin, indexed by
			// thumb position; a generic situation with no sin yields all zeros.
			if (ISituation.IsGenericSituation(sit.type))
			{
				Sin deed = null;
				if (sit.type == ISituation.Type.Random)
				{
					var randomSit = sit as RandomSituation;
					deed = randomSit.GetSin();
				}
				else if (sit.type == ISituation.Type.Challenge)
				{
					var challengeSit = sit as ChallengeSituation;
					deed = challengeSit.GetSin();
				}
				else if (sit.type == ISituation.Type.Character)
				{
					var charSit = sit as CharacterSituation;
					deed = charSit.deed;
				}

				bool isEmpty = (deed == null);
				for (int i = 0; i < categoryView.thumbs.Count; i++)
				{
					if (isEmpty)
					{
						mods.Add(0);
					}
					else
					{
						if (forgive)
						{
							mods.Add(deed.data.modifiers[i].onForgive);
						}
						else
						{
							mods.Add(deed.data.modifiers[i].onPunish);
						}
					}
				}
			}
			else
			{
				// Other situations take modifiers from the active node; with no active node mods
				// stays empty and ShowValues changes no marker.
				if (activeNode != null)
					mods = activeNode.GetMods(forgive);
			}
		}
		else
		{
			//list of 0s
			if (categoryView.thumbs.Count > 0)
				mods = new List<int>(new int[categoryView.thumbs.Count]);
			else
				mods = new List<int>();
		}

		ShowValues(mods, display);
	}

	private void ShowValues(List<int> modifiers, bool display)
	{
		// Walks the modifier list, not the thumbs, so thumbs beyond its length keep their current
		// marker.
		for (int i = 0; i < modifiers.Count; i++)
		{
			var thumb = categoryView.thumbs[i];
			int totalMod = display ? modifiers[i] : 0;
			thumb.SetMarker(totalMod);
		}
	}

	/// <summary>
	/// Picks view type and faction by situation class; null and unlisted types become Regular and
	/// Neutral.
	/// </summary>
	private void SetCardType(ISituation situation)
	{
		if (situation is RandomSituation)
		{
			SetCardType(CardViewType.Regular, Faction.Neutral);
		}
		else if (situation is ScriptedSituation)
		{
			var scriptedSit = situation as ScriptedSituation;
			ScriptedPerson person = scriptedSit.person;
			SetCardType(person.graph.viewType, person.graph.faction);
		}
		else if (situation is StorySituation)
		{
			var stSit = situation as StorySituation;
			var person = stSit.GetPerson();
			var type = CardViewType.Story;
			// Tutorial wins over special event when a story sets both flags.
			if (stSit.story.data.isTutorial)
			{
				type = CardViewType.Tutorial;
			}
			else if (stSit.story.data.isSpecialEvent)
			{
				type = CardViewType.SpecialEvent;
			}
			if (person is StoryPerson)
			{
				var storyPerson = person as StoryPerson;
				SetCardType(type, storyPerson.faction);
			}
			else
			{
				Debug.LogWarning("[ConfessionCardView] Unexpected person in story: " + person);
				SetCardType(type, Faction.Neutral);
			}
		}
		else if (situation is ChallengeSituation)
		{
			SetCardType(CardViewType.Regular, Faction.Neutral);
		}
		else if (situation is CharacterSituation)
		{
			var chSit = situation as CharacterSituation;
			var person = chSit.person;
			SetCardType(CardViewType.Regular, person.faction);
		}
		else
		{
			Debug.LogWarning("[ConfessionCardView] Unexpected situation type: " + situation);
			SetCardType(CardViewType.Regular, Faction.Neutral);
		}
	}

	private void SetCardType(CardViewType cardType, Faction faction)
	{

		// card colors
		switch (cardType)
		{
			case CardViewType.Regular:
				background.color = regularColor;
				break;
			case CardViewType.Story:
				background.color = storyColor;
				break;
			case CardViewType.Tutorial:
				background.color = tutorialColor;
				break;
			case CardViewType.SpecialEvent:
				background.color = specialEventColor;
				break;
		}

		switch (faction)
		{
			case Faction.Neutral:
				decoration.texture = neutralFaction;
				break;
			case Faction.Spades:
				decoration.texture = spadesFaction;
				break;
			case Faction.Hearts:
				decoration.texture = heartsFaction;
				break;
			case Faction.Clubs:
				decoration.texture = clubsFaction;
				break;
			case Faction.Diamonds:
				decoration.texture = diamondsFaction;
				break;
		}
	}

	private void SetHeader(IPerson person)
	{
		// Only scripted and story persons can hide the profession; every other person shows it.
		bool showProfession = true;
		if (person is ScriptedPerson)
		{
			var personS = person as ScriptedPerson;
			showProfession = !personS.hideProfessionTag;
		}
		else if (person is StoryPerson)
		{
			var personS = person as StoryPerson;
			showProfession = !personS.hideProfessionTag;
		}

		personName.text = person.GetFullName();
		if (showProfession)
		{
			personProfession.text = person.GetProfession();
			personProfession.gameObject.SetActive(true);
		}
		else
		{
			personProfession.gameObject.SetActive(false);
		}
	}

	private void SetContent(string fullDeed)
	{
		var children = new List<Transform>();
		for (int i = 0; i < deedParent.childCount; i++)
		{
			children.Add(deedParent.GetChild(i));
		}
		// Children are detached before Destroy because Unity destroys objects at the end of the
		// frame, and the height loop below must not count the old paragraphs.
		children.ForEach(x =>
		{
			x.SetParent(null);
			Destroy(x.gameObject);
		});
		children.Clear();

		// Clears any previous shrink so the new text is measured and then scaled starting from 1.
		deedParent.localScale = Vector3.one;

		// Create lines of text
		var lines = fullDeed.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
		for (int i = 0; i < lines.Length; i++)
		{
			if (i > 0)
			{
				GameObject.Instantiate(SpacePrefab, deedParent);
			}
			var p = GameObject.Instantiate(ParagraphPrefab, deedParent);
			var text = p.GetComponent<Text>();
			text.text = lines[i];
		}

		// Forces layout now so child rect heights are current before they are summed.
		LayoutRebuilder.ForceRebuildLayoutImmediate(deedParent);

		// Calculate full height
		float h = 0f;
		for (int i = 0; i < deedParent.childCount; i++)
		{
			var child = deedParent.GetChild(i) as RectTransform;
			h += child.rect.height;
		}

		// Adjust size
		var n = deedParent.sizeDelta;
		n.y = h;
		deedParent.sizeDelta = n;

		// Shrink if big
		var v = Mathf.Min((baseHeight / h), 1f);
		deedParent.localScale = Vector3.one * v;
	}
}
