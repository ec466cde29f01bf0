/*
 * Modal that shows an enlarged clone of a tapped tombstone and closes on its button.
 */
using UnityEngine;
using UnityEngine.UI;


public class TombstoneView : SOLDANO.IModalWindow {

    public RectTransform container;
    public Button closeBtn;

    public static TombstoneView Spawn(RectTransform parent, TombStone tombstone) {
        GameObject prefab = Game.Get().uiPrefabs.TombstoneViewPrefab;

        GameObject go = GameObject.Instantiate(prefab, parent);
        TombstoneView tv = go.GetComponent<TombstoneView>();

        // The clone is reset to the container's origin at unit scale. Its Button is disabled so
        // that tapping the copy can't open another view.
        GameObject t = GameObject.Instantiate(tombstone.gameObject, tv.container);
        t.transform.localPosition = Vector3.zero;
        t.transform.localScale = Vector3.one;

        t.GetComponent<Button>().interactable = false;

        tv.closeBtn.onClick.AddListener(tv.OnClose);

        return tv;
    }

    public void OnClose() {
        Game.Get().sounds.PlayButtonTap();

        GameObject.Destroy(this.gameObject);
    }
}
