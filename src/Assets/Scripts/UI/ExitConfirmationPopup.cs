using UnityEngine;

// Asks whether to leave the game (the back key on the main menu or with someone in the confessional).
public class ExitConfirmationPopup : AnimatedPopup
{
    public static ExitConfirmationPopup Spawn(RectTransform parent)
    {
        GameObject prefab = Game.Get().uiPrefabs.VayaConDios;
        GameObject go = Instantiate(prefab, parent);
        return go.GetComponent<ExitConfirmationPopup>();
    }

    protected override void Awake()
    {
        base.Awake();

        Game.Get().sounds.PlayModal(true);
    }

    public void OnQuit()
    {
        Game.Get().sounds.PlayButtonTap();
        Application.Quit();
    }

    public void OnStay()
    {
        OnContinue();
    }
}
