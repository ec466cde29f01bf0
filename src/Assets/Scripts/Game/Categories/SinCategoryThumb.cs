/*
 * Binds a gauge to one DeadlySinCategory and shows its 0–100 value as value/100 on both the icon
 * fill and the letter fill. Initialize subscribes to the category's change and reload events. A
 * change animates the fill over half a second by coroutine, while a reload snaps it. While frozen
 * both events are ignored. SetDisplayType flips between icon and letter by squashing the x scale.
 * Unbind, also called from OnDestroy, removes the event handlers.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// One gauge of the top panel: the category's value as the fill of its icon (or letter) bar.
public class SinCategoryThumb : MonoBehaviour, IPointerClickHandler
{
    public Image frame;
    public Image icon;
    public Image iconFill;
    public Image letter;
    public Image letterFill;
    public Image insightBackground;
    public Text marker;
    public Animator limitAnimation;

    public DeadlySinCategory category { get; protected set; }
    public Coroutine changing { get; protected set; }

    public bool frozen
    {
        get { return _frozen; }
        set
        {
            _frozen = value;
            // Unfreezing catches up at once, without animation, with any change missed while
            // frozen.
            if (!_frozen && category != null)
                ShowValue(false);
        }
    }

    const float changeTime = 0.5f;
    const float flipTime = 0.2f;

    Game game;
    SinCategoryHelp help;
    bool _frozen;

    public void Initialize(Game game, DeadlySinCategory category)
    {
        this.game = game;
        this.category = category;
        category.onValueChanged += OnValueChanged;
        category.onValueLoaded += OnValueReloaded;
        ShowValue(false);
    }

    public void Unbind()
    {
        if (category == null)
            return;
        category.onValueChanged -= OnValueChanged;
        category.onValueLoaded -= OnValueReloaded;
    }

    // Shows a category without following it (help popup); taps then refill the given help popup.
    public void TutorialSet(DeadlySinCategory category, SinCategoryHelp help)
    {
        this.help = help;
        if (category == null)
            return;

        this.category = category;
        Game g = Game.Get();
        // Picks the skin graphics by the category's position in game.sins.categories; IndexOf
        // gives -1 when it is absent.
        g.confessionary.skin.SetThumbGraphics(this, System.Array.IndexOf(g.sins.categories, category));
        ShowValue(false);
    }

    public void OnValueReloaded()
    {
        if (frozen)
            return;
        ShowValue(false);
    }

    void OnValueChanged(DeadlySinCategory category)
    {
        if (frozen)
            return;
        ShowValue(true);
    }

    void ShowValue(bool animate)
    {
        if (category == null)
            return;
        // Stops a running animation first, so two coroutines never write the fill at the same
        // time.
        if (changing != null)
        {
            StopCoroutine(changing);
            changing = null;
        }

        float target = category.value / 100f;
        // A coroutine cannot be started on an inactive object, so an inactive thumb snaps straight
        // to the target.
        if (!animate || !gameObject.activeInHierarchy)
        {
            SetFill(target);
            return;
        }
        changing = StartCoroutine(AnimateFill(target));
    }

    IEnumerator AnimateFill(float target)
    {
        float start = iconFill.fillAmount;
        float accum = 0f;
        while (accum < changeTime)
        {
            accum += Time.deltaTime;
            // On the last frame accum/changeTime can exceed 1; Lerp clamps it, and the line after
            // the loop sets the exact target anyway.
            SetFill(Mathf.Lerp(start, target, accum / changeTime));
            yield return null;
        }
        SetFill(target);
        changing = null;
    }

    void SetFill(float amount)
    {
        iconFill.fillAmount = amount;
        letterFill.fillAmount = amount;
    }

    public void SetDisplayType(bool letterView, bool instant)
    {
        LeanTween.cancel(gameObject);
        if (instant || !gameObject.activeInHierarchy)
        {
            SetLetterView(letterView);
            transform.localScale = Vector3.one;
            return;
        }

        // Each half lasts flipTime/2 = 0.1 s: x scale goes 1→0, the view swaps while the thumb is
        // edge-on, then x scale goes 0→1.
        LeanTween.value(gameObject, 1f, 0f, flipTime / 2f)
            .setOnUpdate((float value) => { transform.localScale = new Vector3(value, 1f, 1f); })
            .setOnComplete(() =>
            {
                SetLetterView(letterView);
                LeanTween.value(gameObject, 0f, 1f, flipTime / 2f)
                    .setOnUpdate((float value) => { transform.localScale = new Vector3(value, 1f, 1f); });
            });
    }

    void SetLetterView(bool letterView)
    {
        icon.gameObject.SetActive(!letterView);
        letter.gameObject.SetActive(letterView);
    }

    // The deed's +/- preview on this category; 0 clears it.
    public void SetMarker(int modifier)
    {
        marker.gameObject.SetActive(modifier != 0);
        // Negative numbers keep their own minus sign: 3 shows "+3" and -2 shows "-2".
        marker.text = modifier > 0 ? "+" + modifier : string.Empty + modifier;
    }

    public void ResetDeathGraphics()
    {
        limitAnimation.Play("Idle", -1, 0f);
    }

    void OnDestroy()
    {
        Unbind();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (category == null)
            return;

        // A thumb with a tutorial help popup refills that popup instead of spawning a new one.
        if (help != null)
        {
            help.Populate(category);
            return;
        }

        // Allows only one help popup at a time; a thumb set only through TutorialSet has no game
        // and stops here.
        if (game == null || SinCategoryHelp.Instance != null)
            return;

        game.sounds.PlayButtonTap();
        SinCategoryHelp.Spawn(category);
    }
}
