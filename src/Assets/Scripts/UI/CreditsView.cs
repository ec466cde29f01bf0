/*
 * A credits screen spawned under the game's root transform. It is registered on BackStack while
 * alive, so the back key closes it just like the close button.
 */
using UnityEngine;
using SOLDANO;

public class CreditsView : MonoBehaviour, BackKeyReceiver
{
    public static CreditsView Spawn(Game game)
    {
        GameObject prefab = game.uiPrefabs.CreditsPrefab;
        GameObject go = Instantiate(prefab, game.rt);
        return go.GetComponent<CreditsView>();
    }

    void Awake()
    {
        BackStack.Register(this);
    }

    public void OnClose()
    {
        Game.Get().sounds.PlayButtonTap();
        Destroy(gameObject);
    }

    void OnDestroy()
    {
        BackStack.Unregister(this);
    }

    public void AndroidBackKey()
    {
        OnClose();
    }
}
