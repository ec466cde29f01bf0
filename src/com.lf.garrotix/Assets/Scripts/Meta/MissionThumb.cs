/*
 * Shows a quest requirement's description and, when a completed toggle is assigned, whether the
 * requirement is fulfilled.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionThumb : MonoBehaviour {

    public Text description;
    public Toggle completed;

    public void Populate(QuestNodes.IQuestRequirement requirement) {

        this.description.text = requirement.GetDescription();

        if (this.completed != null) {
            this.completed.isOn = requirement.IsFulfilled();
        }
    }
}
