/*
 * Top bar of the game screen. It shows the day, season and gold, and holds the clock and the sin
 * category strip. Spawn instantiates the prefab under the game's root transform and initializes
 * those children. Update then rewrites the day and gold text every frame once a current try
 * exists.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

using SOLDANO;
using GARROTIX;

public class TopPanel : MonoBehaviour {

    public Image background;
    public Image iPhoneXBackground;

    public Text dayText;
    public Text purseText;
    public Text purseMultiplierDecoration;

    public Clock clock;

    public RectTransform transactionParent;
    public SinCategoryView sinCategories;

    public GameObject tutorialHint;

    Game game;

    public static TopPanel Spawn(Game game) {
        GameObject prefab = game.uiPrefabs.TopPanelPrefab;
        GameObject go = GameObject.Instantiate(prefab, game.rt);
        TopPanel bar = go.GetComponent<TopPanel>();
        bar.game = game;
        bar.Initialize(game);
        return bar;
    }

    void Awake() {
        // On iPhone X the panel is shifted down by a fixed offset when it wakes.
        if (Game.OnIphoneX()) {
            Vector3 pos = transform.localPosition;
            pos.y -= 74;
            transform.localPosition = pos;
        }
    }


    public void Initialize(Game game) {
        this.game = game;
        clock.Initialize(game);
        sinCategories.Initialize(game);
    }
	
	void Update() {
        if (game == null) return;

        if (game.time == null || game.purse == null) {
            Debug.LogWarning("[TopPanel] Game not set properly...");
            return;
        }

        // Before a try exists nothing is drawn and no warning is logged.
        if (game.time.currentTry == null) return;

        
        String dayText = String.Empty;

        // The season name is prefixed only after the FirstNewSeason tutorial step has been played.
        if (game.tutorials.IsPlayed(Tutorials.Step.FirstNewSeason)) {
            dayText = game.time.GetSeasonType() + ", ";
            dayText += "天数 " + game.time.day;
        } else {
            dayText = "天数 " + game.time.day;
        }

        this.dayText.text = dayText;
        purseText.text = game.purse.goldCoins + string.Empty;
    }

}
