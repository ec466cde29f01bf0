/*
 * Holds one sin category's integer value and its texts from a CSV row, as a ScriptableObject
 * asset. Every write through the value property raises onValueChanged, while Reset and FromJSON
 * also raise onValueLoaded. Delta first scales changes by the game's difficulty factor, and no
 * range limit is applied.
 */
using System.Collections.Generic;
using GARROTIX;
using SOLDANO;
using SimpleJSON;
using UnityEngine;

[CreateAssetMenu(menuName = "GARROTIX/Sin Category", fileName = "New DeadlySinCategory")]
public class DeadlySinCategory : ScriptableObject {
	public delegate void OnValueChanged(DeadlySinCategory category);

	public delegate void OnValueLoaded();

	public DeadlySin id;
	private int _value;
	private List<string> tavernEvents;

	public OnValueChanged onValueChanged;
	public OnValueLoaded onValueLoaded;

	public int value {
		get { return _value; }
		protected set {
			_value = value;
			if (onValueChanged != null) {
				onValueChanged.Invoke(this);
			}
		}
	}

	public string originalSinName {
		get {
			return name;
		}
		set {
		}
	}
	public string balanceName { get; protected set; }
	public string deadlySin { get; protected set; }
	public string heavenlyVirtue { get; protected set; }
	public string endingSin { get; protected set; }
	public string endingVirtue { get; protected set; }
	public string hintSynonyms { get; protected set; }
	public string hintSin { get; protected set; }
	public string hintVirtue { get; protected set; }

	/// <summary>
	/// Clears any handlers left on the asset, so only subscribers added after enabling are called.
	/// </summary>
	public void OnEnable() {
		onValueChanged = null;
		onValueLoaded = null;
	}

	public string GetSinInitial() {
		// Needs FromCSV to have given deadlySin at least one character.
		return deadlySin[0].ToString();
	}

	public string GetVirtueInitial() {
		return heavenlyVirtue[0].ToString();
	}

	public void Set(int value) {
		this.value = value;
	}

	public void Delta(int delta) {
		if (Cheats.ignoreOutcomeDeltas) {
			return;
		}
		this.value += ComputeDifficultyAdjustedDelta(delta);
	}

	public int ComputeDifficultyAdjustedDelta(int baseDelta) {
		var difficultyFactor = Game.Get().bonuses.GetDifficultyFactor();
		// Example: a base delta of 5 with a factor of 1.5 gives 7.5, which Mathf.RoundToInt rounds
		// to 8; exact halves go to the even integer.
		float difficultyAdjustedDelta = baseDelta * difficultyFactor;
		return Mathf.RoundToInt(difficultyAdjustedDelta);
	}

	public void Reset() {
		value = 50;

		// Update the graph
		if (onValueLoaded != null) {
			onValueLoaded.Invoke();
		}
	}

	public void SetTavernEvents(List<string> tEvents) {
		tavernEvents = tEvents;
	}

	public string GetTavernEvent() {
		// Needs exactly six events, one for each value band below.
		if (tavernEvents.Count != 6) {
			Debug.LogWarning("[DeadlySinCategory] Improper setup. No event.");
			return null;
		}

		// Earlier branches win on shared bounds, so 10 gives index 0, 25 gives index 1, 75 gives
		// index 3 and 90 gives index 4. Values 46 to 54 match no branch and return null.
		if (value <= 10)
			return tavernEvents[0];
		else if (10 <= value && value <= 25)
			return tavernEvents[1];
		else if (25 <= value && value <= 45)
			return tavernEvents[2];
		else if (55 <= value && value <= 75)
			return tavernEvents[3];
		else if (75 <= value && value <= 90)
			return tavernEvents[4];
		else if (value >= 90)
			return tavernEvents[5];

		return null;
	}

	public void FromCSV(CSVData data) {
		hintSynonyms = data["SynonymLine"];
		balanceName = data["BALANCE"];
		deadlySin = data["Sin"];
		heavenlyVirtue = data["Virtue"];
		endingSin = data["ForgiveEnding"];
		endingVirtue = data["PunishEnding"];
		hintSin = data["ForgiveExtreme"];
		hintVirtue = data["PunishExtreme"];
	}

	public JSONNode ToJSON() {
		var root = new JSONClass();
		root["value"].AsInt = _value;
		return root;
	}

	public void FromJSON(JSONNode root) {
		Reset();
		// Reset has just raised onValueChanged with 50. The loaded value is then written to the
		// field directly, so only onValueLoaded reports it.
		_value = root["value"].AsInt;

		// Update the graph
		if (onValueLoaded != null) {
			onValueLoaded.Invoke();
		}
	}
}
