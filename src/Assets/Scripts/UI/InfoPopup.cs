/*
 * A plain text popup: Spawn instantiates the prefab under the given parent and sets its text.
 * Opening plays the modal sound, and closing follows AnimatedPopup.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfoPopup : AnimatedPopup
{
    public Text content;

    public static InfoPopup Spawn(RectTransform parent, string text)
    {
        GameObject prefab = Game.Get().uiPrefabs.InfoPopupPrefab;
        GameObject go = Instantiate(prefab, parent);
        InfoPopup popup = go.GetComponent<InfoPopup>();
        popup.content.text = text;
        return popup;
    }

    protected override void Awake()
    {
        base.Awake();

        Game.Get().sounds.PlayModal(true);
    }
}
