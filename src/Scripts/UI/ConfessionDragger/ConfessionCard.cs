using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using GARROTIX;
using SOLDANO;
using ContentNodes;

/// <summary>
/// Drag-to-decide card. Left is punish, right is forgive. State gates which input is accepted.
/// </summary>
public class ConfessionCard : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
{
    // ==============
    // Public Fields
    // ==============
    public ConfessionCardView view;

    public ConfessionDragZone punishZone;
    public ConfessionDragZone forgiveZone;

    // Current State
    public State state { get; protected set; }
    public enum State
    {
        Hidden = 0,   // Not doing anything
        Showing,      // Showing to player
        WaitingInput, // Waiting for player input
        Recovering,   // It's going back after input was interrupted
        Hiding,       // Fading away (or going left, or right, or down...)
        Blocked       // Not showing any actions, player must wait
    };

    // ==============
    // Private Fields
    // ==============

    /// <summary>
    /// Where the card lies in the view
    /// </summary>
    private Vector2 basePoint;

    /// <summary>
    /// Where the user starts their drag
    /// </summary>
    private Vector2 startPoint;

    /// <summary>
    /// The scaler for the whole confession
    /// </summary>
    public RectTransform viewRT;

    /// <summary>
    /// The deed area for the whole confession
    /// </summary>
    public RectTransform deedRT;

    /// <summary>
    /// True if the user is dragging the deed area
    /// </summary>
    public bool inDrag = false;

    /// <summary>
    /// What the user is dragging (for now)
    /// </summary>
    public RectTransform toDrag;

    // Callback for what to do when the user picks 'Right' or 'Wrong' (forgively or punish)
    private UnityEngine.Events.UnityAction<bool> onProcessed;
    /// <summary>
    /// Set by Show when a side's gold modifier is negative and larger than the player's coins.
    /// </summary>
    private bool blockLeft;
    private bool blockRight;

    // -----------
    // Constants
    // -----------
    public static Color forgiveColor = new Color(0, 0.69803923F, 0.7882353F);
    public static Color normalColor = new Color(1, 1, 1, 1);
    public static Color punishColor = new Color(1, 0, 0);
    /// <summary>
    /// Alpha of 100/255, about 0.39.
    /// </summary>
    public static Color blockedColor = new Color(0, 0, 0, 100.0F / 255.0F);
    /// <summary>
    /// Degrees of tilt at a full zone ratio.
    /// </summary>
    private const float maximumTilt = 10;
    private const float dragTime = 0.75F;
    private const float releaseWait = 0.5F;
    /// <summary>
    /// Horizontal distance the keyboard drag moves the pointer.
    /// </summary>
    private const float dragDelta = 300;

    // ==============
    // Methods
    // ==============

    /// <summary>
    /// Sets the callback to process results of the card
    /// </summary>
    /// <param name="callback">Callback.</param>
    public void SetCallback(UnityEngine.Events.UnityAction<bool> callback)
    {
        onProcessed = callback;
    }

    void Awake()
    {

        // Check for iPhone notched screen and position the window  <--------
        if (Game.OnIphoneX())
        {

            Vector3 pos = transform.localPosition;
            pos.y += 50;
            transform.localPosition = pos;
        }

        // Captured once. Recover and the hide tweens are all relative to this point.
        basePoint = deedRT.anchoredPosition;
        
        punishZone.onStatusChanged += view.OnPunishZone;
        forgiveZone.onStatusChanged += view.OnForgiveZone;

        // Starts hidden with the view scaled to zero.
        Reset(false);
    }

    /// <summary>
    /// Waits until the Card has acted (either through punishment or forgiveness)
    /// </summary>
    /// <returns>A coroutine</returns>
    public IEnumerator WaitCycle()
    {
        // Ends once OnHidingComplete or Reset sets Hidden.
        while (state != State.Hidden)
        {
            yield return null;
        }
    }

    /// <summary>Interrupts the player. Must be called whenever the Confession is not presented to the player (card is blocked or on screen).</summary>
    public void Interrupt()
    {
        Reset(false);
    }

    /// <summary>
    /// Sets the currentState of the ConfessionCard
    /// </summary>
    /// <param name="state">State.</param>
    public void SetState(State state)
    {
        // Hide the thingy if going into a new card.
        if (state == State.Showing && this.state != State.Hidden)
        {
            // Showing over a card that is not hidden resets first, which cancels its tweens and
            // coroutines.
            Reset(false);
        }

        // Blocked ignores WaitingInput. Reset and ShowBlocked set state directly and are not
        // filtered.
        if (this.state == State.Blocked && state == State.WaitingInput)
        {
            // We're in a blocked state, we should not go into a waiting input state!
            // Instead stay blocked forever, leave this function.
            return;
        }

        this.state = state;
    }

    /// <summary>
    /// Resets the Confession to its default state, with drag stopped and pointer where it
    /// should start.
    /// </summary>
    public void Reset(bool ignoreScale = false)
    {
        if (!ignoreScale)
            viewRT.localScale = Vector3.zero;

        // Stops any hide tween or AutoDrag still moving the card. isPlaying is cleared because a
        // stopped AutoDrag never reaches its own reset.
        LeanTween.cancel(this.gameObject);
        StopAllCoroutines();
        isPlaying = false;
        deedRT.anchoredPosition = basePoint;
        deedRT.localRotation = Quaternion.identity;
        // Uses the block flags from the last Show.
        view.SetAnswerColor(!blockLeft ? normalColor : blockedColor , !blockRight ? normalColor : blockedColor);
        view.Reset();

        state = State.Hidden;
    }

    /// <summary>
    /// Show the correct elements in the confession view.
    /// </summary>
    /// <param name="card">ContentNodes' CardNode which contains card information.</param>
    /// <param name="person">Person from which to respect his bio in the view.</param>
    public void Show(CardNode card, IPerson person)
    {
        // Check the state of this card to see if it must be blocked or not <--------
        blockLeft = blockRight = false;
        int money = Game.Get().purse.goldCoins;
        int goldMod;
        try
        {
            // Position 7 of a modifier list is the gold change. Example: -3 with 2 coins blocks
            // that side; -3 with 3 coins does not. A list shorter than 8 throws, so view.Show is
            // skipped.
            goldMod = card.leftModifiers[7];
            blockLeft = goldMod < 0 && money < Mathf.Abs(goldMod);

            goldMod = card.rightModifiers[7];
            blockRight = goldMod < 0 && money < Mathf.Abs(goldMod);

            if (blockLeft && blockRight)
                Debug.LogWarning("[ConfessionCard] Both options are blocked for the player. Shouldn't happen.");

            view.Show(card, person);
        }
        catch (System.Exception e)
        {
            Debug.LogWarning("[ConfessionCard] Cannot show: " + e.Message);
        }
    }


    /// <summary>
    /// Show the correct elements in the confession view.
    /// </summary>
    /// <param name="sin">DeadlySin which contains card mods and category.</param>
    /// <param name="person">Person from which to respect his bio in the view.</param>
    public void Show(GARROTIX.SinData sin, string deed, IPerson p)
    {
        // Check the state of this card to see if it must be blocked or not <--------
        blockLeft = blockRight = false;
        int money = Game.Get().purse.goldCoins;
        int goldMod = sin.punishGoldMod;
        blockLeft = goldMod < 0 && money < Mathf.Abs(goldMod);

        goldMod = sin.forgiveGoldMod;
        blockRight = goldMod < 0 && money < Mathf.Abs(goldMod);

        if (blockLeft && blockRight)
            Debug.LogWarning("[ConfessionCard] Both options are blocked for the player. Shouldn't happen.");

        // This overload colours the answers at once; the CardNode overload leaves that to
        // OnShowFinished.
        view.Show(p, deed, sin.punishMessage, sin.forgiveMessage);
        view.SetAnswerColor(!blockLeft ? normalColor : blockedColor, !blockRight ? normalColor : blockedColor);
    }

    /// <summary>
    /// Shows the display when blocked, with name and image only.
    /// </summary>
    public void ShowBlocked(string deed, IPerson person)
    {
        view.Show(person, deed, null, null);
        // Bypasses SetState, so this works from any state.
        state = State.Blocked;
    }

    #region Drag
   
    /// <summary>
    /// Should be called by the Unity framework when a user starts dragging the card.
    /// </summary>
    /// <param name="eventData">Event data.</param>
    public void OnBeginDrag(PointerEventData eventData)
    {
        if (state != State.WaitingInput)
            return;

        if (view.dragTutorial)
        {
            view.dragTutorial = false;
            view.animator.Play("Tutorial", 0, 0f);
            // Applies the tutorial's first frame before the animator is disabled.
            view.animator.Update(0.01f);
            view.animator.enabled = false;

            // Lazy tutorial hack
            Game.Get().topPanel.tutorialHint.SetActive(false);
            Game.Get().tutorials.Complete(Tutorials.Step.Swipe);
        }

        toDrag = deedRT;
        // A null camera treats the position as screen-space overlay.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(toDrag, eventData.position, null, out startPoint);

        // Start the dragging indicator transformation
        Vector2 drag = RectUtils.GetPosition(toDrag);
        forgiveZone.Bind(toDrag, drag);
        punishZone.Bind(toDrag, drag);
        inDrag = true;
    }

    // Should be called by the Unity framework when a user continues dragging the card
    /// <param name="eventData">Event data.</param>
    public void OnDrag(PointerEventData eventData)
    {
        if (state != State.WaitingInput)
            return;

        if (!inDrag || toDrag == null)
            return;

        //Where is the pointer now
        Vector2 localPoint;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(toDrag, eventData.position, null, out localPoint);

        // So we can mantain the y
        Vector2 original = toDrag.anchoredPosition;
        // The pointer is read in deedRT's own space, which moves with the card. So delta is the
        // offset from the original grab point, and the card keeps that point under the pointer.
        Vector2 delta = localPoint - startPoint;

        Vector2 anchoredPos = toDrag.anchoredPosition + delta;
        // Only x follows the pointer.
        anchoredPos.y = original.y;
        toDrag.anchoredPosition = anchoredPos;

        Vector2 indicatorPos = RectUtils.GetPosition(toDrag);
        forgiveZone.DoUpdate(indicatorPos);
        punishZone.DoUpdate(indicatorPos);

        // What side is the card being dragged?
        float forgiveRatio = forgiveZone.radiusRatio;
        float punishRatio = punishZone.radiusRatio;

        // Tilts toward the zone with the higher ratio; a tie tilts toward punish.
        if (forgiveRatio > punishRatio)
        {
            float ratio = forgiveRatio;
            // Right, positive tilt.
            float tilt = -Mathf.Lerp(0, maximumTilt, ratio);
            Quaternion rotation = Quaternion.Euler(0, 0, tilt);
            toDrag.localRotation = rotation;
        }
        else
        {
            float ratio = punishRatio;
            // Left, negative tilt.
            float tilt = Mathf.Lerp(0, maximumTilt, ratio);
            Quaternion rotation = Quaternion.Euler(0, 0, tilt);
            toDrag.localRotation = rotation;
        }
    }
    
    /// <summary>
    /// Eases back to basePoint over 0.3 seconds. Lerp clamps t, so an overshoot on the last frame
    /// lands exactly on the base.
    /// </summary>
    private IEnumerator Recover()
    {
        float accum = 0;
        // StartCoroutine runs this up to the first yield, so toDrag is captured before OnEndDrag
        // clears it.
        RectTransform element = toDrag;
        Vector3 startPos = element.anchoredPosition;
        Quaternion startRot = element.localRotation;

        while (accum < 0.3f)
        {
            accum += Time.deltaTime;
            float lerpF = accum / 0.3f;
            element.anchoredPosition = Vector3.Lerp(startPos, basePoint, lerpF);
            element.localRotation = Quaternion.Lerp(startRot, Quaternion.identity, lerpF);
            yield return null;
        }
        
        // Drags are ignored until this point, because OnBeginDrag requires WaitingInput.
        state = State.WaitingInput;
    }

    // Should be called by the Unity framework when a user stops dragging the card
    /// <param name="eventData">Event data.</param>
    public void OnEndDrag(PointerEventData eventData)
    {
        if (state != State.WaitingInput || !inDrag)
            return;

        inDrag = false;

        // Triggers
        if (punishZone.Unbind() && !blockLeft) // If the card was blocked, doing nothing will happen.
        {

            OnPunish();
            return;
        }
        else view.OnPunishZone(false);

        if (forgiveZone.Unbind() && !blockRight)
        {
            OnForgive();
            return;
        }
        else view.OnForgiveZone(false);

        // We aren't acting on anything
        state = State.Recovering;
        StartCoroutine(Recover());
        toDrag = null;
    }
    #endregion

    // Punish and forgive events
    #region Animate
    private void OnPunish()
    {
        view.Reset();
        state = State.Hiding;
        // Slides 1500 units off to the left of the base in 0.3 seconds.
        Vector2 newPos = basePoint - new Vector2(1500, 0);
        LeanTween.value(this.gameObject, toDrag.anchoredPosition, newPos, 0.3f).setEaseOutQuad().setOnUpdate(UpdatePosition).setOnComplete(OnHidingComplete);
        // The callback fires when the slide starts, not when it ends.
        if (onProcessed != null) onProcessed(false);
    }


    private void OnForgive()
    {
        view.Reset();
        state = State.Hiding;
        Vector2 newPos = basePoint + new Vector2(1500, 0);
        LeanTween.value(this.gameObject, toDrag.anchoredPosition, newPos, 0.3f).setEaseOutQuad().setOnUpdate(UpdatePosition).setOnComplete(OnHidingComplete);
        if (onProcessed != null) onProcessed(true);
    }

    private void UpdatePosition(Vector2 position)
    {
        toDrag.anchoredPosition = position;
    }

    private void OnHidingComplete()
    {
        state = State.Hidden;
        // Reset also sets Hidden, which ends WaitCycle.
        Reset(false);
    }
    #endregion

    // Other events
    #region Misc
    public void OnShowFinished()
    {
        view.OnShowFinished();
        view.SetAnswerColor(!blockLeft ? normalColor : blockedColor, !blockRight ? normalColor : blockedColor);
    }

    public void OnTutorialShown()
    {
        // Lazy tutorial hack
        Game.Get().topPanel.tutorialHint.SetActive(true);
    }

    // Animations cheat
    private void Update()
    {
        if (state != State.WaitingInput)
            return;

        if (isPlaying)
            return;


        // Holding LeftControl first teases the opposite way before the real drag.
        bool doTease = Input.GetKey(KeyCode.LeftControl);
        if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            StartCoroutine(AutoDrag(false, doTease));
        }

        if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            StartCoroutine(AutoDrag(true, doTease));
        }
    }
    
    private bool isPlaying = false;

    private IEnumerator AutoDrag(bool right, bool doTease = false)
    {
        if (isPlaying)
            yield break;
        // Keeps Update from starting a second AutoDrag. Reset clears this flag as well.
        isPlaying = true;

        // Prepare vectors
        Vector2 startPos = GetScreenPoint();
        // A synthetic pointer event goes through the real handlers, so their state checks still
        // apply.
        PointerEventData data = new PointerEventData(EventSystem.current);
        data.position = startPos;

        Vector2 endPos = startPos;
        Vector2 teaseEndPos = startPos;
        if (right)
        {
            endPos.x += dragDelta;
            teaseEndPos.x -= dragDelta;
        }
        else
        {
            endPos.x -= dragDelta;
            teaseEndPos.x += dragDelta;
        }
        OnBeginDrag(data);
        float accum = 0;

        if (doTease)
        {
            while (accum < dragTime)
            {
                float lerpF = accum / dragTime;
                Vector2 pos = startPos;
                pos.x = LeanTween.easeInOutQuart(startPos.x, teaseEndPos.x, lerpF);
                data.position = pos;
                OnDrag(data);
                accum += Time.deltaTime;
                yield return null;
            }
        }

        if (doTease)
        {
            // The real drag starts where the tease ended. It lasts twice dragTime, 1.5 seconds,
            // because it covers about twice the distance.
            startPos = data.position;
        }

        accum = 0;
        float newDragTime = !doTease ? dragTime : (dragTime * 2);
        while (accum < newDragTime)
        {
            float lerpF = accum / newDragTime;
            Vector2 pos = startPos;
            pos.x = LeanTween.easeInOutQuart(startPos.x, endPos.x, lerpF);
            data.position = pos;
            OnDrag(data);
            accum += Time.deltaTime;
            yield return null;
        }
        // Holds for 0.5 seconds before release.
        yield return new WaitForSeconds(releaseWait);
        OnEndDrag(data);
        isPlaying = false;
    }

    private Vector2 GetScreenPoint()
    {
        RectTransform rt = GetComponent<RectTransform>();
        Vector3[] worldPoints = new Vector3[4];
        rt.GetWorldCorners(worldPoints);

        Vector2 median = Vector3.zero;
        foreach (var point in worldPoints)
        {
            Vector2 screenPoint = Camera.main.WorldToScreenPoint(point);
            median += screenPoint;
        }
        // Averaging the four corners gives the rect's centre in screen pixels.
        median /= worldPoints.Length;

        return median;
    }
    #endregion
}
