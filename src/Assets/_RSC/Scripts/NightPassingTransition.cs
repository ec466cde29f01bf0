/*
 * Plays the fade to and from black that marks night passing. Spawn creates the overlay transparent
 * and stores the callback. Start runs NightTransition on the Game's coroutine runner. That routine
 * first flushes the BeforeNightPassing interrupts, then fades in over two seconds and invokes the
 * callback at full opacity. It then fades out over another two seconds and destroys itself.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using GARROTIX;

public class NightPassingTransition : MonoBehaviour
{
	public CanvasGroup self;
	public UnityAction callback;

	Game game;

	const float soundWait = 1f;
	const float fadeTime = 2f;

	public static IEnumerator DoRoutine (Game game, UnityAction callback)
	{
		NightPassingTransition npt = Spawn (game, callback);
		// Unity's overloaded null check reports a destroyed object as null. This loop therefore
		// waits, one frame at a time, until the fade-out completes.
		while (npt != null) {
			yield return null;
		}
	}

	public static NightPassingTransition Spawn (Game game, UnityAction callback)
	{
		GameObject prefab = game.uiPrefabs.NightPassingTransitionPrefab;
		GameObject obj = Instantiate (prefab, game.rt);
		NightPassingTransition npt = obj.GetComponent<NightPassingTransition> ();
		npt.game = game;
		npt.callback = callback;
		npt.self.alpha = 0f;

		return npt;
	}

	void Start ()
	{
		game.StartCoroutine (NightTransition ());
	}

	IEnumerator NightTransition ()
	{
		// The sound and the fade only start after the pending interrupts for this point have
		// finished.
		yield return game.loop.interrupts.Flush (LoopInterrupts.Point.BeforeNightPassing, null);

		Game.Get ().sounds.PlayEndDayTransitionSound ();

		LeanTween.value (gameObject, 0f, 1f, fadeTime)
			.setEaseOutCirc ()
			.setOnUpdate ((float value) => {
				self.alpha = value;
			}).setOnComplete (() => {
				if (callback != null) {
					callback ();
				}
				LeanTween.value (gameObject, 1f, 0f, fadeTime)
					.setEaseInCirc ()
					.setOnUpdate ((float value) => {
						self.alpha = value;
					})
					.setOnComplete (() => {
						Destroy (gameObject);
					});
		});
	}
}
