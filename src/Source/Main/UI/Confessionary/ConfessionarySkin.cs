/*
 * Holds one confessionary look: sprites and colors that Initialize pushes onto the shared top
 * panel and its sin-category thumbs. Initialize also binds those thumbs to the game's sin
 * categories. Awake scales the background to cover the screen. OnDestroy unbinds the thumbs and
 * relies on Initialize having set sinView.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConfessionarySkin : MonoBehaviour
{
    [Header("Top Sprites")]
    public RawImage background;
    public Sprite topBar;
    [Space(10)]
    [Header("Clock")]
    public Sprite clockBackground;
    public Sprite clockFrame;
    public Sprite clockMarkings;
    public Sprite clockHand;

    [Space(10)]
    [Header("Thumbs")]
    public Sprite[] deadlySins;
    public Sprite[] deadlySinsIconFills;
    public Sprite[] deadlySinsLetterFills;
    public Sprite insightThumb;

    [Space(10)]
    [Header("Colors")]
    public Color textColor;
    public Color thumbColor;

    [Space(10)]
    [Header("Other UI")]
    public PersonView personViewport;

    private SinCategoryView sinView;

    private void Awake()
    {
        // Cover scaling takes the larger of the width and height ratios so both dimensions fill
        // the screen, then divides by lossyScale to get a local scale. For a 1920x1080 screen and
        // a 960x720 rect at lossy scale 1, the ratios are 2 and 1.5, so a scale of 2 makes the
        // rect 1920x1440.
        RectTransform rect = background.GetComponent<RectTransform>();
        float screenXDivider = Screen.width / rect.rect.width;
        float screenYDivider = Screen.height / rect.rect.height;
        float xyMax = Mathf.Max(screenXDivider, screenYDivider);

        Vector3 scale = new Vector3(xyMax / rect.lossyScale.x, xyMax / rect.lossyScale.y, 1);
        rect.localScale = scale;
    }

    public void Initialize(Confessionary parent)
    {
        Game game = Game.Get();
        TopPanel topPanel = game.topPanel;

        topPanel.background.sprite = topBar;
        topPanel.iPhoneXBackground.sprite = topBar;

        topPanel.clock.canvas.sprite = clockFrame;
        topPanel.clock.fill.sprite = clockBackground;
        topPanel.clock.markings.sprite = clockMarkings;
        topPanel.clock.hand.sprite = clockHand;

        sinView = topPanel.sinCategories;

        // Thumb index i selects entry i in each sprite array and in game.sins.categories. Those
        // arrays therefore need at least as many entries as there are thumbs.
        for (int i = 0; i < sinView.thumbs.Count; i++)
        {
            SetThumbGraphics(sinView.thumbs[i], i);
        }
        for (int i = 0; i < sinView.thumbs.Count; i++)
        {
            DeadlySinCategory categ = game.sins.categories[i];
            sinView.thumbs[i].Initialize(game, categ);
        }

        topPanel.dayText.color = textColor;
        topPanel.purseText.color = textColor;
        topPanel.purseMultiplierDecoration.color = textColor;

        personViewport.confessionary = parent;
    }

    public void SetThumbGraphics(SinCategoryThumb thumb, int categIdx)
    {
        thumb.frame.sprite = deadlySins[categIdx];

        thumb.icon.sprite = deadlySinsIconFills[categIdx];
        thumb.iconFill.sprite = deadlySinsIconFills[categIdx];

        thumb.letter.sprite = deadlySinsLetterFills[categIdx];
        thumb.letterFill.sprite = deadlySinsLetterFills[categIdx];

        // Takes the color from thumbColor but keeps the icon's current alpha.
        Color col = thumbColor;
        col.a = thumb.icon.color.a;
        thumb.icon.color = col;
        thumb.letter.color = col;

        thumb.insightBackground.sprite = insightThumb;
    }

    private void OnDestroy()
    {
        for (int i = 0; i < sinView.thumbs.Count; i++)
        {
            sinView.thumbs[i].Unbind();
        }
    }
}
