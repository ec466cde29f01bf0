/*
 * Shows the transition page for the upcoming season within the season end sequence. Populate must
 * run first: it picks the background texture, label and ambient sound. For autumn and winter it
 * also picks a rain or snow particle effect rendered into a RawImage, then scales both images to
 * cover the screen. DoFadeIn tweens the canvas alpha, OnPageEntered starts the ambient sound and
 * Show animation, and OnNext silences the ambience before handing back to the parent. The shared
 * particle system is stopped when this object is destroyed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using LORNEREX;

public class NextSeasonScreen : MonoBehaviour, ISeasonSubPage
{
    public CanvasGroup self;

    public Animator animator;

    public RawImage weatherParticles;

    public RawImage background;

    public Text label;

    [Space(20)]
    public Texture2D spring;
    public Texture2D summer;
    public Texture2D fall;
    public Texture2D winter;

    private CanvasParticles canvasParticles = null;

    private SeasonEndScreen parent;

    private GARROTIX.Sounds sounds;
    private GARROTIX.GameEnvironment envSound;

    public void Populate(SeasonEndScreen parent, Game game)
    {
        this.parent = parent;
        this.sounds = game.sounds;
        this.canvasParticles = game.canvasParticles;

        GameObject particleEffect = null;
        GameTime.Season nextType = game.time.GetNextSeasonType();
        switch (nextType)
        {
            case GameTime.Season.Spring:
                background.texture = spring;
                label.text = "春季";
                envSound = GARROTIX.GameEnvironment.SeasonSpring;
                break;
            case GameTime.Season.Summer:
                background.texture = summer;
                label.text = "夏季";
                envSound = GARROTIX.GameEnvironment.SeasonSummer;
                break;
            case GameTime.Season.Autumn:
                background.texture = fall;
                label.text = "秋季";
                envSound = GARROTIX.GameEnvironment.SeasonAutumn;
                particleEffect = canvasParticles.rainPrefab;
                break;
            case GameTime.Season.Winter:
                background.texture = winter;
                label.text = "冬季";
                envSound = GARROTIX.GameEnvironment.SeasonWinter;
                particleEffect = canvasParticles.snowPrefab;
                break;
            // Any sets no texture, label or sound and only logs a warning, leaving envSound
            // unchanged.
            case GameTime.Season.Any:
                Debug.LogWarning("[NextSeasonScreen] Cannot handle |Any| season type.");
                break;
        }

        RectTransform t = background.GetComponent<RectTransform>();
        // The larger screen-to-rect ratio is used so the image covers the whole screen, then it is
        // divided by the current lossyScale; e.g. a 1000x500 rect on a 1920x1080 screen gives
        // max(1.92, 2.16) = 2.16.
        float cs = Mathf.Max(Screen.width / t.rect.width, Screen.height / t.rect.height);
        Vector3 s = new Vector3(cs / t.lossyScale.x, cs / t.lossyScale.y, 1.0f);
        t.localScale = s;

        if (particleEffect != null)
        {
            canvasParticles.PlayEffect(particleEffect);
            weatherParticles.texture = canvasParticles.texture;
            weatherParticles.enabled = true;
            // The particle image reuses the background's scale so both cover the same area.
            weatherParticles.transform.localScale = s;
        }
        else
        {
            weatherParticles.enabled = false;
        }
    }

    public void DoFadeIn(Action callback)
    {
        LeanTween.value(gameObject, 0.0f, 1.0f, 1.25f)
            .setEaseOutCirc()
            .setOnUpdate((float value) => { self.alpha = value; })
            .setOnComplete(callback);
    }

    public void OnPageEntered()
    {
        this.sounds.PlayEnvironment(this.envSound);
        this.animator.Play("Show", 0, 0);
    }
    
    public void OnNext()
    {
        this.sounds.PlayEnvironment(GARROTIX.GameEnvironment.None);
        this.parent.OnContinue();
    }
    
    void OnDestroy()
    {
        this.canvasParticles.Stop();
    }
}
