/*
 * Shows the current quest's title and one thumbnail per requirement. When there is no current
 * quest, it shows an all-done illustration instead. Spawn instantiates the prefab under game.rt
 * and fills it through Populate. A mask overlay is shown when the quest's state is Completed.
 */
using UnityEngine;
using UnityEngine.UI;
using GARROTIX;
using QuestNodes;

public class MissionView : MonoBehaviour
{
	public GameObject missionThumbPrefab;
	public Text title;
	public RectTransform scroller;
	public RectTransform missionContainer;
	public GameObject allQuestsDone;
	public GameObject mask;

	public static MissionView Spawn (Game game)
	{
		GameObject prefab = game.uiPrefabs.MissionViewPrefab;
		GameObject obj = Instantiate (prefab, game.rt);
		MissionView mv = obj.GetComponent<MissionView> ();
		mv.Populate (game);

		return mv;
	}

	public void Populate (Game game)
	{
		QuestNode macro = game.missions.GetCurrentQuest ();
		if (macro == null) {
			title.text = "Nothing to do!";
			scroller.gameObject.SetActive (false);
			allQuestsDone.gameObject.SetActive (true);
			mask.gameObject.SetActive (false);
		} else {
			scroller.gameObject.SetActive (true);
			allQuestsDone.gameObject.SetActive (false);

			// Old thumbnails are cleared, but the template, which lives inside the container, is
			// kept. Object.Destroy takes effect only at the end of the frame, so removing children
			// while iterating is fine.
			foreach (Transform tr in missionContainer) {
				if (tr.gameObject != missionThumbPrefab) {
					Destroy (tr.gameObject);
				}
			}

			title.text = macro.title;
			for (int i = 0; i < macro.requirements.Count; i++) {
				IQuestRequirement req = macro.GetRequirement (i);
				// A null requirement is logged and skipped, so the thumbnail count can be lower
				// than requirements.Count.
				if (req == null) {
					Debug.LogWarning ("[MissionView] Null quest requirement.");
					continue;
				}

				// Clones copy the template's active state, so each clone is activated explicitly.
				GameObject inst = Instantiate (missionThumbPrefab, missionContainer);
				inst.SetActive (true);
				MissionThumb th = inst.GetComponent<MissionThumb> ();
				th.Populate (req);
			}

			if (macro.state == QuestNode.State.Completed) {
				mask.gameObject.SetActive (true);
			} else {
				mask.gameObject.SetActive (false);
			}
		}
	}

	public void Destroy ()
	{
		Destroy (gameObject);
	}
}
