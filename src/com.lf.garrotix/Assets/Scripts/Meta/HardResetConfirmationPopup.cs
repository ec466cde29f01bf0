/*
 * Asks the player to confirm a hard reset. Agreeing closes the popup and runs the supplied
 * callback, while declining or pressing back only closes it. The popup registers with the back-key
 * stack for as long as it exists.
 */
using UnityEngine;
using UnityEngine.Events;

public class HardResetConfirmationPopup : MonoBehaviour, SOLDANO.BackKeyReceiver {

    UnityEngine.Events.UnityAction callback;

    public static HardResetConfirmationPopup Spawn(RectTransform parent, UnityAction callback) {
        GameObject prefab = Game.Get().uiPrefabs.HardResetConfirmationPrefab;

        GameObject go = GameObject.Instantiate(prefab);
        // Passing false keeps the prefab's local layout instead of keeping its world position.
        go.transform.SetParent(parent, false);

        HardResetConfirmationPopup res = go.GetComponent<HardResetConfirmationPopup>();
        res.callback = callback;

        return res;
    }

    private void Awake() {
        SOLDANO.BackStack.Register(this);
    }

    public void OnAgree() {
        Game.Get().sounds.PlayButtonTap();

        // Destroy takes effect at the end of the frame, so the callback below still runs.
        GameObject.Destroy(this.gameObject);

        if (this.callback != null) {
            this.callback(); 
        }
    }

    public void OnNevermind() {
        Game.Get().sounds.PlayButtonTap();

        GameObject.Destroy(this.gameObject);
    }

    private void OnDestroy() {
        SOLDANO.BackStack.Unregister(this);
    }

    public void AndroidBackKey() {
        this.OnNevermind();
    }
}
