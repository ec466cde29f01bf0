/*
 * Draws a threshold marker for a category cap challenge on the top panel's sin category bar and
 * animates it when the challenge ends. Spawn places one marker by the icon fill and one by the
 * letter fill of the category's thumb. Initialize then positions each marker from the threshold,
 * colours it from the current skin and subscribes it to skin changes and to the challenge result.
 * A result starts a Success or Failed animation, tracked by a static counter shared by all
 * markers. OnAnimEnded destroys the marker, and WaitForCapAnimations lets a coroutine wait until
 * the counter returns to zero.
 */
using System.Collections;
using System.Collections.Generic;
using GARROTIX;
using UnityEngine;
using UnityEngine.UI;

public class CategoryCapView : MonoBehaviour {
	public Animator animator;
	public RectTransform markerContainer;
	public Image arrowLeft;
	public Image arrowRight;
	public Image bar;

	// Counting
	private bool animating;
	/// <summary>
	/// Shared by all markers: raised when a result animation starts and lowered in OnAnimEnded.
	/// </summary>
	private static int activeAnimations = 0;

	public static List<CategoryCapView> Spawn(CategoryCapChallenge challenge, bool doAnim) {
		var game = Game.Get();

		// Find the category view
		var categoryView = game.topPanel.sinCategories;
		bool isIconView = !categoryView.letterView;
		bool isLetterView = categoryView.letterView;

		// Find the thumb
		var thumb = categoryView.GetThumb(challenge.category);

		// Icon image
		var output = new List<CategoryCapView>();
		var iconTransform = thumb.iconFill.transform;
		// Both markers are always created, but only the one for the mode the panel currently shows
		// plays the Show animation.
		var iconView = Spawn(challenge, iconTransform, doAnim && isIconView);
		output.Add(iconView);

		// Letter image
		var letterTransform = thumb.letterFill.transform;
		var letterView = Spawn(challenge, letterTransform, doAnim && isLetterView);
		output.Add(letterView);
		return output;
	}

	private static CategoryCapView Spawn(CategoryCapChallenge challenge, Transform relTransform, bool doAnim) {
		Game game = Game.Get();
		var instance = Instantiate(game.uiPrefabs.CategoryCapViewPrefab, relTransform.parent);

		var instanceTransform = instance.transform;
		// Taking the fill's sibling index moves the fill one place later, so the marker is drawn
		// just before, and so beneath, the fill.
		instanceTransform.SetSiblingIndex(relTransform.GetSiblingIndex());

		var capView = instanceTransform.GetComponent<CategoryCapView>();
		capView.Initialize(challenge, doAnim);
		return capView;
	}

	public void Initialize(CategoryCapChallenge challenge, bool doAnim) {
		var game = Game.Get();
		var skin = game.confessionary.skin;
		arrowLeft.color = skin.textColor;
		arrowRight.color = skin.textColor;
		bar.color = skin.textColor;

		// The measurements we use here are based on a 100px bar
		var categoryBar = transform.parent.GetComponent<RectTransform>();
		var categoryHeight = categoryBar.rect.height;

		// Set local position
		var currentPosition = transform.localPosition;
		// Maps a threshold of 0..100 to -1..1 around the parent's middle: threshold 75 on a bar
		// 200px high gives 0.5 * 100 = 50px up, and 50 sits at the centre.
		float normalizedValue = (challenge.threshold - 50f) / 50f;
		currentPosition.y = normalizedValue * (categoryHeight / 2f);
		transform.localPosition = currentPosition;

		if (challenge.requirement == CategoryCapChallenge.Requirement.KeepAbove) {
			// KeepAbove turns the marker around so it points the other way.
			markerContainer.localRotation = Quaternion.Euler(0f, 0f, 180f);
		}

		// Callbacks
		game.skins.onSkinChanged += OnSkinChanged;
		challenge.onResult += OnChallengeResult;

		if (doAnim) {
			animator.Play("Show");
		}
	}

	public void MoveOnTop() {
		transform.SetAsLastSibling();
	}

	public void OnChallengeResult(bool result) {
		// Just destroy if we're really fast or disabled
		if (gameObject.activeInHierarchy == false) {
			OnDestroy();
			Destroy(gameObject);
			return;
		}

		// Increase the active animations counter
		activeAnimations += 1;

		// Success visuals
		if (result) {
			animator.Play("Success");
		}
		// Failed visuals
		else {
			animator.Play("Failed");
		}
	}

	public void OnSkinChanged(ConfessionarySkin newSkin) {
		arrowLeft.color = newSkin.textColor;
		arrowRight.color = newSkin.textColor;
		bar.color = newSkin.textColor;
	}

	public void OnAnimEnded(string animName) {
		// Destroy category marks after the animations have ended
		if (animName == "Success" || animName == "Failed") {
			activeAnimations -= 1;

			// Destroy the gameObject
			Destroy(gameObject);
		}
	}

	void OnDestroy() {
		var game = Game.Get();
		game.skins.onSkinChanged -= OnSkinChanged;
	}

	public static IEnumerator WaitForCapAnimations() {
		// Checked once per frame until every Success or Failed animation has ended.
		while (activeAnimations > 0) {
			yield return null;
		}
	}
}
